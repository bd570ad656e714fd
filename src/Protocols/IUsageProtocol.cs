using System.Xml;

namespace MPSBilling.Protocols
{
    /// <summary>
    /// A way of collecting one device's usage into the results document.
    /// </summary>
    public interface IUsageProtocol
    {
        void GetUsage(XmlDocument results, XmlElement assetElement);
    }
}
