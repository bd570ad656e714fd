/*
 * Supplies the document type name and internal DTD for an event-log request: a root holding an
 * appliance block, a customer PIN and either an appliance event or a device event.
 */
namespace MPSBilling.Core
{
    public sealed class EventLogRequestDtd : AbstractXmlDtd
    {
        public EventLogRequestDtd()
        {
            DocType = "EventLogRequest"; 
            // The declarations are concatenated with no separators. Each ELEMENT fixes child
            // order, so builders must append children in the sequence declared.
            DtdValue = "<!ELEMENT EventLogRequest (Appliance , CustomerPin , (ApplianceEvent | DeviceEvent))>";
            DtdValue += "<!ELEMENT Appliance (SerialNumber)>";
            DtdValue += "<!ELEMENT SerialNumber (#PCDATA)>";
            DtdValue += "<!ELEMENT CustomerPin (#PCDATA)>";
            DtdValue += "<!ELEMENT ApplianceEvent (ApplianceSerialNumber , ErrorCode , ErrorDescription)>";
            DtdValue += "<!ELEMENT ApplianceSerialNumber (#PCDATA)>";
            DtdValue += "<!ELEMENT ErrorCode (#PCDATA)>";
            DtdValue += "<!ELEMENT ErrorDescription (#PCDATA)>";
            DtdValue += "<!ELEMENT DeviceEvent (DeviceSerialNumber , ModelName , ErrorCode , ErrorDescription)>";
            DtdValue += "<!ELEMENT DeviceSerialNumber (#PCDATA)>";
            DtdValue += "<!ELEMENT ModelName (#PCDATA)>";
        }
    }
}
