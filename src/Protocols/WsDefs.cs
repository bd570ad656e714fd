/*
 * Holds the constants WsBucket uses to reach a device's web services: the scheme, port and login,
 * the service URNs and packager ids passed with each request, and the XPath expressions for the
 * firmware fields.
 */
using System;

namespace MPSBilling.Protocols
{
    public struct WsDefs
    {
        public static readonly string kWS_DEFAULT_PROTOCOL = "https";
        /// <summary>
        /// This text is only concatenated into request URLs. HttpRequest connects on the literal
        /// port 7627 and takes just the path from the URL, so changing this value alone does not
        /// change the port used.
        /// </summary>
        public static readonly string kWS_DEFAULT_PORT = "7627";
        public static readonly string kWS_DEFAULT_USERNAME = "guest";
        public static readonly string kWS_DEFAULT_PASSWORD = "";
        public static readonly string kWS_DEVICE_IDENTIFICATION_URN = "urn:ixvevo:imaging:con:service:systemconfiguration:SystemConfigurationService:DeviceIdentification";
        public static readonly string kWS_DEVICE_INFORMATION_URN = "urn:ixvevo:imaging:con:service:systemconfiguration:SystemConfigurationService:DeviceInformation";
        public static readonly string kWS_SUPPLIES_URN = "urn:ixvevo:imaging:con:service:supplies:SuppliesService:Supplies";
        public static readonly string kWS_DEVICE_USAGE_URN = "urn:ixvevo:imaging:con:service:deviceusage:DeviceUsageService";
        
        public static readonly string kWS_FIM_SERVICE_URN = "urn:ixvevo:imaging:con:service:fim:FIMService";

        /// <summary>
        /// The XPath "." selects the context node itself.
        /// </summary>
        public static readonly string kTICKET_XPATH = ".";

        /// <summary>
        /// These are the prefix and local names of the identification elements; WsBucket looks them
        /// up with the literal prefixed names "dd:SerialNumber", "dd:MakeAndModel" and
        /// "dd:ProductNumber".
        /// </summary>
        public static readonly string kDATA_DICTIONARY_NS = "dd";

        public static readonly string kSERIAL_NUMBER_WS_ELEMENT = "SerialNumber";

        public static readonly string kMODEL_NAME_WS_ELEMENT = "MakeAndModel";

        public static readonly string kPRODUCT_NUMBER_WS_ELEMENT = "ProductNumber";

        public static readonly string kWS_PACKAGER_FIM_SERVICE = "GetRequestJedi.FIMService";
        public static readonly string kWS_PACKAGER_SYSTEM_CONFIG_DEVICE_IDENTIFICATION_SERVICE = "GetRequestJedi.SystemConfigurationServiceDeviceIdentification";
        public static readonly string kWS_PACKAGER_SYSTEM_CONFIG_DEVICE_INFORMATION_SERVICE = "GetRequestJedi.SystemConfigurationServiceDeviceInformation";
        public static readonly string kWS_PACKAGER_SUPPLIES_SERVICE = "GetRequestJedi.SuppliesServiceSupplies";
        public static readonly string kWS_PACKAGER_DEVICE_USAGE_SERVICE = "GetRequestJedi.DeviceUsageService";

        /// <summary>
        /// Matching by local-name() ignores namespaces, and each // step allows any nesting depth,
        /// so a Revision anywhere below Version under AssetMetadata under Assets matches.
        /// </summary>
        public static readonly string kWS_XPATH_FW_REVISION = "//*[local-name()='Assets']//*[local-name()='AssetMetadata']//*[local-name()='Version']//*[local-name()='Revision']";
        public static readonly string kWS_XPATH_FW_DATECODE = "//*[local-name()='Assets']//*[local-name()='AssetMetadata']//*[local-name()='Version']//*[local-name()='Date']";

    }
}
