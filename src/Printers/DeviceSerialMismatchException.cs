/*
 * A device query exception that also carries a serial number, read through QueriedSerialNumber. It
 * is empty unless the two-argument constructor is used.
 */
using System;

namespace MPSBilling.Printers
{
    [Serializable]
    public class DeviceSerialMismatchException : DeviceQueryException
    {
        internal string _serialNum = "";
        public virtual string QueriedSerialNumber
        {
            get
            {
                return this._serialNum;
            }
        }

        public DeviceSerialMismatchException()
            : base()
        { }

        public DeviceSerialMismatchException(string serialNum, string msg)
            : base(msg)
        {
            _serialNum = serialNum;
        }
    }
}
