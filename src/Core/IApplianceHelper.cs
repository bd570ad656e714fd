/*
 * Declares a helper that builds an SNMP device object and writes asset and error elements into a
 * result XmlDocument, with a HadAnError flag.
 */
using System.Xml;

namespace MPSBilling.Core
{
    public interface IApplianceHelper
    {
        bool HadAnError { get; }

        IDevice CreateValidSnmpDevice(UsageDeviceAccess deviceAccess, string modelName, int bucketNumberOverride, XmlElement resultElement, XmlDocument doc);

        void CreateAssetElements_SetDeviceInfo_SNMP(UsageDeviceAccess deviceAccess, XmlDocument resultXmlDocument, XmlElement assetElement, XmlElement resultElement, IDevice aDevice);

        void AddAssetErrorElement(XmlElement resultElement, string errCode, string errDef, XmlDocument doc);
    }
}
