/*
 * Holds the LEDM string constants as static readonly fields of a struct with no instance data: the
 * parts of an HTTP address, prefixed element and tree names, and two XPath queries for firmware
 * version details.
 */
using System;

namespace MPSBilling.Protocols
{
    /// <summary>
    /// Place to store LEDM definitions
    /// </summary>
    public struct LedmDefs
    {

        public static readonly string KLedmHttp = @"http://";

        public static readonly string KLedmPort = @":8080";

        public static readonly string KLedmDiscoveryTree = @"/DevMgmt/DiscoveryTree.xml";

        public static readonly string KLedmSupportedTree = @"ledm:SupportedTree";

        public static readonly string KLedmResourceType = @"dd:ResourceType";

        public static readonly string KLedmResourceUri = @"dd:ResourceURI";

        public static readonly string KLedmProductConfigDyn = @"ledm:hpLedmProductConfigDyn";

        public static readonly string KLedmProductStatusDyn = @"ledm:hpLedmProductStatusDyn";

        public static readonly string KLedmProductUsageDyn = @"ledm:hpLedmProductUsageDyn";

        public static readonly string KLedmConsumableConfigDyn = @"ledm:hpLedmConsumableConfigDyn";

        public static readonly string KLedmProductInfo = @"prdcfgdyn:ProductInformation";

        public static readonly string KLedmSerialNr = @"dd:SerialNumber";

        public static readonly string KLedmBaseModelName = @"dd:MakeAndModel";

        public static readonly string KLedmModelNumber = @"dd:ProductNumber";

        public static readonly string KLedmVersion = @"dd:Version";
        public static readonly string KLedmFwDate = @"dd:Date";

        public static readonly string KLedmFwRevision = @"dd:Revision";
        /// <summary>
        /// The local-name() tests ignore prefixes and namespaces. These queries therefore find
        /// Revision or Date at any depth under any Version under any ProductInformation without a
        /// namespace manager. The two queries differ only in their last step.
        /// </summary>
        public static readonly string KLedmXpathFwRevision = @"//*[local-name()='ProductInformation']//*[local-name()='Version']//*[local-name()='Revision']";
        public static readonly string KLedmXpathFwDate = @"//*[local-name()='ProductInformation']//*[local-name()='Version']//*[local-name()='Date']";
    }
}
