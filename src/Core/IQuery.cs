namespace MPSBilling.Core
{
    /// <summary>
    /// One query of one object of a device.
    /// </summary>
    public interface IQuery
    {
        string Read();

        sbyte[] ReadBytes();

        string ReadNext();

        sbyte[] ReadGetNextBytes();

        string DebugString();

        int GetQueryTimeoutMillis();
    }
}
