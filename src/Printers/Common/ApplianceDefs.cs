/*
 * Gathers every name and fixed text of the usage collection XML in one struct of static readonly
 * strings with no instance data. These are element names, attribute names, the texts that go into
 * attribute values, placeholder values, and the parts and wording of error codes. Because they are
 * readonly fields rather than const, they are read at run time and cannot serve as switch case
 * labels or attribute arguments. By suffix, element names end in _ELEMENT or _XML, attribute names
 * end in _ATTRIBUTE or _ATTR, and values start with kATTR_.
 */
using System;

namespace MPSBilling.Printers.Common
{
    /// <summary>
    /// Holds the XML element and attribute names, attribute values and error parts of the usage collection document.
    /// </summary>
    public struct ApplianceDefs
    {
        // Document, appliance and asset
        public static readonly string kUSAGE_COLLECTION = "UsageCollection";
        /// <summary>
        /// kAPPLIANCE_XML and kSERIAL_NUMBER_XML are element names like the _ELEMENT constants; the
        /// _XML suffix does not mark a different kind of name.
        /// </summary>
        public static readonly string kAPPLIANCE_XML = "Appliance";
        /// <summary>
        /// Holds the same text as kSERIAL_NUMBER_ELEMENT, so code using either name writes or
        /// matches the same SerialNumber element; changing one alone would split them.
        /// </summary>
        public static readonly string kSERIAL_NUMBER_XML = "SerialNumber";
        public static readonly string kCUSTOMER_PIN_ELEMENT = "CustomerPin";
        /// <summary>
        /// Customer pin and transaction id are element names only; this struct holds no values for
        /// them.
        /// </summary>
        public static readonly string kTRANSACTION_ID_ELEMENT = "TransactionId";
        public static readonly string kRESULT_ELEMENT = "Result";
        public static readonly string kSERIAL_NUMBER_ELEMENT = "SerialNumber";
        /// <summary>
        /// ReportedSerialNumber is a distinct element name from SerialNumber, so both can appear
        /// and differ without one replacing the other.
        /// </summary>
        public static readonly string kREPORTED_SERIAL_NUMBER = "ReportedSerialNumber";
        public static readonly string kASSET_ID_ELEMENT = "AssetId";
        /// <summary>
        /// Asset and AssetId are two separate element names; AssetId is not an attribute of Asset
        /// here.
        /// </summary>
        public static readonly string kASSET_ELEMENT = "Asset";
        public static readonly string kCOLLECT_PROTOCOL_ELEMENT = "CollectProtocol";
        /// <summary>
        /// CollectProtocolType is an attribute name; kSNMP and kWS, the next two lines, are the
        /// protocol texts defined here.
        /// </summary>
        public static readonly string kCOLLECT_PROTOCOL_TYPE_ATTR = "CollectProtocolType";
        public static readonly string kSNMP = "SNMP";
        public static readonly string kWS = "WS";
        public static readonly string kMODEL_NAME_ELEMENT = "ModelName";
        /// <summary>
        /// Model name and model number are separate elements; DeviceSupportFile looks buckets up by
        /// model name only.
        /// </summary>
        public static readonly string kMODEL_NUMBER_ELEMENT = "ModelNumber";
        public static readonly string kFIRMWARE_VERSION_ELEMENT = "FirmwareVersion";
        public static readonly string kFIRMWARE_DATE_CODE_ELEMENT = "FirmwareDateCode";
        /// <summary>
        /// Same text as kFIRMWARE_DATE_CODE_ELEMENT; either name produces and matches the one
        /// FirmwareDateCode element.
        /// </summary>
        public static readonly string kFIRMWARE_DATECODE_ELEMENT = "FirmwareDateCode";

        /// <summary>
        /// Placeholder text for data that is not known.
        /// </summary>
        public static readonly string kBOGUS_DATA = "Unknown";
        /// <summary>
        /// Parsed as an integer by ApplianceHelper.ValidateJetDirectPortNumber, which accepts 0..999.
        /// </summary>
        public static readonly string kBOGUS_EIO_PORT_NUMBER = "1";

        // Errors
        public static readonly string kASSET_ERROR_ELEMENT = "AssetError";
        /// <summary>
        /// AppError and AssetWarning are element names distinct from AssetError, so a reader tells
        /// an appliance error and a warning apart from an asset error by name alone.
        /// </summary>
        public static readonly string kAPP_ERROR_ELEMENT = "AppError";
        public static readonly string kASSET_WARNING_ELEMENT = "AssetWarning";
        /// <summary>
        /// Element names for an error's code and its definition text.
        /// </summary>
        public static readonly string kERRORCODE_ELEMENT = "ErrorCode";
        public static readonly string kERROR_DEF_ELEMENT = "ErrorDef";

        /// <summary>
        /// Minor parts of the codes ErrorDefs.BuildErrorStr joins.
        /// </summary>
        public static readonly string kMINOR_ERROR_APPLIANCE = "1";
        /// <summary>
        /// DeviceSupportFile.Unsupported joins this minor part with kLOCAL_ERROR_UNKNOWN_EXCEPTION,
        /// ErrorDefs.KSeverityError and ErrorDefs.KMajorErrorApp when a model name or bucket number
        /// is unknown.
        /// </summary>
        public static readonly string kMINOR_ERROR_DEVQUERY = "2";
        /// <summary>
        /// Minor parts 1, 2 and 3 are stored as texts, not ints, and go into BuildErrorStr as
        /// strings.
        /// </summary>
        public static readonly string kMINOR_ERROR_USAGECOLL = "3";

        /// <summary>
        /// Local parts of the codes ErrorDefs.BuildErrorStr joins.
        /// </summary>
        public static readonly string kLOCAL_ERROR_CREATEDOC = "4";
        /// <summary>
        /// Each local code pairs by name with a kLOCAL_ERROR_DEF_* text. 4 goes with CREATEDOC, 5
        /// with BAD_JETDIRECT_PORT_NUMBER and 6 with HARD_DISK_MISSING. 7 goes with
        /// kLOCAL_ERROR_DEF_UNKNOWN, whose name drops the _EXCEPTION ending.
        /// </summary>
        public static readonly string kLOCAL_ERROR_BAD_JETDIRECT_PORT_NUMBER = "5";
        public static readonly string kLOCAL_ERROR_HARD_DISK_MISSING = "6";
        /// <summary>
        /// DeviceSupportFile appends its own text, such as the rejected model name, after the code
        /// built from this part, so its messages do not carry kLOCAL_ERROR_DEF_UNKNOWN.
        /// </summary>
        public static readonly string kLOCAL_ERROR_UNKNOWN_EXCEPTION = "7";

        public static readonly string kLOCAL_ERROR_DEF_CREATEDOC = "Unable to create the document";
        public static readonly string kLOCAL_ERROR_DEF_BAD_JETDIRECT_PORT_NUMBER = "Bad JetDirect port number";
        public static readonly string kLOCAL_ERROR_DEF_HARD_DISK_MISSING = "Hard disk missing";
        public static readonly string kLOCAL_ERROR_DEF_UNKNOWN = "Unknown exception";

        // Usage
        public static readonly string kUSAGE_ELEMENT = "Usage";
        /// <summary>
        /// WsUsage and the four WsDevice*Data names form a set apart from Usage, sharing the WS
        /// prefix: identification, information, usage and supplies data.
        /// </summary>
        public static readonly string kWS_USAGE_ELEMENT = "WsUsage";
        public static readonly string kWS_DEVICE_IDENTIFICATION_DATA_ELEMENT = "WsDeviceIdentificationData";
        public static readonly string kWS_DEVICE_INFORMATION_DATA_ELEMENT = "WsDeviceInformationData";
        public static readonly string kWS_DEVICE_USAGE_DATA_ELEMENT = "WsDeviceUsageData";
        public static readonly string kWS_DEVICE_SUPPLIES_DATA_ELEMENT = "WsDeviceSuppliesData";

        // Toner
        public static readonly string kTONERINFOS_ELEMENT = "TonerInfos";
        /// <summary>
        /// An attribute name whose values are the toner colour texts, such as kATTR_BLACK, from the
        /// toner colours group below.
        /// </summary>
        public static readonly string kTONERCOLOR_ATTRIBUTE = "TonerColor";
        /// <summary>
        /// Toner level and control-panel state each come as three element names (plain, Secondary
        /// and Tertiary), so up to three readings fit without reusing a name.
        /// </summary>
        public static readonly string kTONERLEVEL_ELEMENT = "TonerLevel";
        public static readonly string kTONERLEVELSECONDARY_ELEMENT = "TonerLevelSecondary";
        public static readonly string kTONERLEVELTERTIARY_ELEMENT = "TonerLevelTertiary";
        public static readonly string kTONERCOVERAGE_ELEMENT = "TonerCoverage";
        public static readonly string kTONERCONTROLPANELSTATE_ELEMENT = "TonerControlPanelState";
        public static readonly string kTONERCONTROLPANELSTATESECONDARY_ELEMENT = "TonerControlPanelStateSecondary";
        public static readonly string kTONERCONTROLPANELSTATETERTIARY_ELEMENT = "TonerControlPanelStateTertiary";
        /// <summary>
        /// Cartridge manufacture date, model number, serial number and authentication are four
        /// separate element names.
        /// </summary>
        public static readonly string kCARTRIDGE_MANUFACTURE_DATE_ELEMENT = "CartridgeManufactureDate";
        public static readonly string kCARTRIDGE_MODEL_NUMBER_ELEMENT = "CartridgeModelNumber";
        public static readonly string kCARTRIDGE_SERIAL_NUMBER_ELEMENT = "CartridgeSerialNumber";
        public static readonly string kCARTRIDGE_AUTHENTICATION_ELEMENT = "CartridgeAuthentication";
        public static readonly string kPRINT_HEAD_STATUS_ELEMENT = "PrintHeadStatus";
        public static readonly string kPRINT_HEAD_CONSUMPTION_ELEMENT = "PrintHeadConsumption";
        /// <summary>
        /// The 2nd names repeat print head status and consumption with a 2nd suffix, giving a
        /// second print head its own elements.
        /// </summary>
        public static readonly string kPRINT_HEAD_STATUS_2ND_ELEMENT = "PrintHeadStatus2nd";
        public static readonly string kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT = "PrintHeadConsumption2nd";
        public static readonly string kCARTRIDGE_VALIDATION_SUPPLY_DATA_ELEMENT = "CartridgeValidationSupplyData";
        /// <summary>
        /// The ConsumableStatus* names are a set separate from the Cartridge* names above, so both
        /// sets can appear without clashing.
        /// </summary>
        public static readonly string kCONSUMABLE_STATUS_CARTRIDGE_MODEL_ELEMENT = "ConsumableStatusCartridgeModel";
        public static readonly string kCONSUMABLE_STATUS_TOTAL_CAPACITY_ELEMENT = "ConsumableStatusTotalCapacity";
        public static readonly string kCONSUMABLE_STATUS_MANUFACTURING_DATE_ELEMENT = "ConsumableStatusManufacturingDate";
        public static readonly string kCONSUMABLE_STATUS_SERIAL_NUMBER_ELEMENT = "ConsumableStatusSerialNumber";
        public static readonly string kCONSUMABLE_STATUS_MANUFACTURING_DIGITAL_SIGNATURE_ELEMENT = "ConsumableStatusManufacturingDigitalSignature";
        /// <summary>
        /// ConsumableCurrentState shares its wording with SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE,
        /// the object whose state bytes the SnmpDefs masks test.
        /// </summary>
        public static readonly string kCONSUMABLE_CURRENT_STATE_ELEMENT = "ConsumableCurrentState";

        // Consumables
        public static readonly string kCONSUMABLE_ELEMENT = "Consumable";
        /// <summary>
        /// An attribute name whose values are the consumable and maintenance kit texts, such as
        /// kATTR_FUSER and kATTR_STAPLE.
        /// </summary>
        public static readonly string kMAINTENANCE_KIT_TYPE_ATTRIBUTE = "MaintenanceKitType";
        public static readonly string kCONSUMABLE_MODEL_NUMBER_ELEMENT = "ConsumableModelNumber";
        public static readonly string kMAINTENANCE_KIT_ELEMENT = "MaintenanceKit";
        /// <summary>
        /// MaintenanceKitControlPanelState is the maintenance kit counterpart of
        /// TonerControlPanelState.
        /// </summary>
        public static readonly string kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT = "MaintenanceKitControlPanelState";

        // Page counts
        public static readonly string kPAGECOUNTS_ELEMENT = "PageCounts";
        /// <summary>
        /// Three attribute names classify a page count, taking their values from the output,
        /// marking and media type texts further down; PageCountSource is a fourth.
        /// </summary>
        public static readonly string kHARDCOPYOUTPUTTYPE_ATTRIBUTE = "HardCopyOutputType";
        public static readonly string kMARKINGTYPE_ATTRIBUTE = "MarkingType";
        public static readonly string kMEDIATYPE_ATTRIBUTE = "MediaType";
        public static readonly string kTOTALPAGECOUNT_ELEMENT = "TotalPageCount";
        public static readonly string kPAGECOUNTSOURCE_ATTRIBUTE = "PageCountSource";
        /// <summary>
        /// Total simplex, duplex and dimplex counts each have their own element. SnmpDefs has
        /// matching objects, such as kOID_USAGE_PRINTER_MONO_DIMPLEX_TOTAL.
        /// </summary>
        public static readonly string kTOTALDUPLEXCOUNT_ELEMENT = "TotalDuplexCount";
        public static readonly string kTOTALSIMPLEXCOUNT_ELEMENT = "TotalSimplexCount";
        public static readonly string kTOTALDIMPLEXCOUNT_ELEMENT = "TotalDimplexCount";
        /// <summary>
        /// Count and unit are two elements, for simplex and again for duplex, so the unit text sits
        /// beside the number rather than inside it.
        /// </summary>
        public static readonly string kSIMPLEXCOUNT_ELEMENT = "SimplexCount";
        public static readonly string kSIMPLEXUNIT_ELEMENT = "SimplexUnit";
        public static readonly string kDUPLEXCOUNT_ELEMENT = "DuplexCount";
        public static readonly string kDUPLEXUNIT_ELEMENT = "DuplexUnit";
        /// <summary>
        /// AccentThreshold pairs by name with the kOID_PRINT_METER_THRESHOLD_1 to _4 objects in
        /// SnmpDefs.
        /// </summary>
        public static readonly string kACCENT_THRESHOLD_ELEMENT = "AccentThreshold";

        // EIO cards
        public static readonly string kEIOINFO_ELEMENT = "EioInfo";
        /// <summary>
        /// EIO card details use four element names: slot, type, model name and manufacturer info.
        /// SnmpDefs keeps the int slot numbers kEIO_SLOT_NUMBER_1 and _4.
        /// </summary>
        public static readonly string kEIO_SLOT_ELEMENT = "EioSlot";
        public static readonly string kEIO_TYPE_ELEMENT = "EioType";
        public static readonly string kEIO_MODEL_NAME_ELEMENT = "EioModelName";
        public static readonly string kEIO_MANUF_INFO_ELEMENT = "EioManufInfo";

        // Attribute values: output, marking and media types
        public static readonly string kATTR_PRINT = "Print";
        /// <summary>
        /// Output type texts. kATTR_DIGITAL_SEND, kATTR_TOCOPY and kATTR_TOFOLDER are distinct from
        /// kATTR_SCAN and kATTR_COPY, so each names its own count.
        /// </summary>
        public static readonly string kATTR_COPY = "Copy";
        public static readonly string kATTR_SCAN = "Scan";
        public static readonly string kATTR_FAXREC = "FaxRec";
        public static readonly string kATTR_FAXSEND = "FaxSend";
        public static readonly string kATTR_DIGITAL_SEND = "DigitalSend";
        public static readonly string kATTR_TOCOPY = "ToCopy";
        public static readonly string kATTR_TOFOLDER = "ToFolder";
        /// <summary>
        /// kATTR_ALL and kATTR_TOTAL are different texts, so a match on one never finds the other.
        /// </summary>
        public static readonly string kATTR_ALL = "All";
        public static readonly string kATTR_TOTAL = "Total";
        /// <summary>
        /// Marking texts. The colour, professional and accent variants follow the same split as the
        /// four print meter categories in SnmpDefs.
        /// </summary>
        public static readonly string kATTR_MONOCHROME = "Monochrome";
        public static readonly string kATTR_COLOR = "Color";
        public static readonly string kATTR_COLOR_ACCENT = "ColorAccent";
        public static readonly string kATTR_COLOR_PROF = "ColorProf";
        public static readonly string kATTR_COLOR_PROF_ACCENT = "ColorProfAccent";
        /// <summary>
        /// BlackLarge to ColorSmall pair by name with the large and small black and colour counters
        /// in SnmpDefs.
        /// </summary>
        public static readonly string kATTR_BLACK_LARGE = "BlackLarge";
        public static readonly string kATTR_BLACK_SMALL = "BlackSmall";
        public static readonly string kATTR_COLOR_LARGE = "ColorLarge";
        public static readonly string kATTR_COLOR_SMALL = "ColorSmall";
        /// <summary>
        /// PageCount and ImageCount are two distinct texts; nothing here treats one as the other.
        /// </summary>
        public static readonly string kATTR_PAGECOUNT = "PageCount";
        public static readonly string kATTR_IMAGECOUNT = "ImageCount";

        // Attribute values: toner colors
        public static readonly string kATTR_BLACK = "Black";
        public static readonly string kATTR_CYAN = "Cyan";
        public static readonly string kATTR_MAGENTA = "Magenta";
        public static readonly string kATTR_YELLOW = "Yellow";
        /// <summary>
        /// Tri, kept as named, matches the TRI toner and ink level objects of SnmpDefs by name.
        /// </summary>
        public static readonly string kATTR_TRI = "Tri";
        public static readonly string kATTR_LIGHT_CYAN = "LightCyan";
        public static readonly string kATTR_LIGHT_MAGENTA = "LightMagenta";
        public static readonly string kATTR_PHOTO_BLACK = "PhotoBlack";
        public static readonly string kATTR_MATTE_BLACK = "MatteBlack";
        public static readonly string kATTR_GRAY = "Gray";
        public static readonly string kATTR_LIGHT_GRAY = "LightGray";
        public static readonly string kATTR_DARK_GRAY = "DarkGray";
        public static readonly string kATTR_RED = "Red";
        public static readonly string kATTR_GREEN = "Green";
        public static readonly string kATTR_BLUE = "Blue";
        public static readonly string kATTR_ORANGE = "Orange";
        /// <summary>
        /// Gloss enhancer and bonding agent are colour values like the inks; SnmpDefs has bonding
        /// agent toner level objects.
        /// </summary>
        public static readonly string kATTR_GLOSS_ENHANCER = "GlossEnhancer";
        public static readonly string kATTR_BONDING_AGENT = "BondingAgent";

        // Attribute values: consumables and maintenance kits
        public static readonly string kATTR_BLACK_DEVELOPER = "BlackDeveloper";
        /// <summary>
        /// Per-colour developer and drum texts sit beside a colourless kATTR_DRUM, so a single drum
        /// and four colour drums report different values.
        /// </summary>
        public static readonly string kATTR_CYAN_DEVELOPER = "CyanDeveloper";
        public static readonly string kATTR_MAGENTA_DEVELOPER = "MagentaDeveloper";
        public static readonly string kATTR_YELLOW_DEVELOPER = "YellowDeveloper";
        public static readonly string kATTR_BLACK_DRUM = "BlackDrum";
        public static readonly string kATTR_CYAN_DRUM = "CyanDrum";
        public static readonly string kATTR_MAGENTA_DRUM = "MagentaDrum";
        public static readonly string kATTR_YELLOW_DRUM = "YellowDrum";
        public static readonly string kATTR_DRUM = "Drum";
        /// <summary>
        /// Fuser to staple are kit texts that carry no colour.
        /// </summary>
        public static readonly string kATTR_FUSER = "Fuser";
        public static readonly string kATTR_TRANSFER = "Transfer";
        public static readonly string kATTR_CLEANING = "Cleaning";
        public static readonly string kATTR_COLLECTION_UNIT = "CollectionUnit";
        public static readonly string kATTR_DOC_FEEDER_KIT = "DocFeederKit";
        public static readonly string kATTR_MAINT_COMBO = "MaintCombo";
        public static readonly string kATTR_PEN_WIPE = "PenWipe";
        public static readonly string kATTR_ROLLER = "Roller";
        public static readonly string kATTR_STAPLE = "Staple";

        // Attribute values: paper sizes, keeping the size code of the name
        public static readonly string kATTR_EXEC_1 = "EXEC_1";
        /// <summary>
        /// Each value is the constant's name without the kATTR_ prefix, number included:
        /// kATTR_A4_26 holds "A4_26". The code follows the last underscore, since texts such as
        /// "8K_270X390_33" hold more than one.
        /// </summary>
        public static readonly string kATTR_LETTER_2 = "LETTER_2";
        public static readonly string kATTR_LEGAL_3 = "LEGAL_3";
        public static readonly string kATTR_85X13_10 = "85X13_10";
        public static readonly string kATTR_11X17_11 = "11X17_11";
        public static readonly string kATTR_55X85_15 = "55X85_15";
        public static readonly string kATTR_16K_17 = "16K_17";
        public static readonly string kATTR_JEXEC_18 = "JEXEC_18";
        public static readonly string kATTR_8K_19 = "8K_19";
        public static readonly string kATTR_A6_24 = "A6_24";
        public static readonly string kATTR_A5_25 = "A5_25";
        public static readonly string kATTR_A4_26 = "A4_26";
        public static readonly string kATTR_A3_27 = "A3_27";
        /// <summary>
        /// Three 8K and three 16K entries differ by the dimensions and codes in their texts, so
        /// matching on "8K" or "16K" alone is ambiguous.
        /// </summary>
        public static readonly string kATTR_8K_270X390_33 = "8K_270X390_33";
        public static readonly string kATTR_16K_195X270_34 = "16K_195X270_34";
        public static readonly string kATTR_8K_260X368_35 = "8K_260X368_35";
        public static readonly string kATTR_RA4_36 = "RA4_36";
        public static readonly string kATTR_SRA4_37 = "SRA4_37";
        /// <summary>
        /// ISO_SRA3_38 has an underscore after ISO while ISORA3_39 has none; each text matches only
        /// as spelled.
        /// </summary>
        public static readonly string kATTR_ISO_SRA3_38 = "ISO_SRA3_38";
        public static readonly string kATTR_ISORA3_39 = "ISORA3_39";
        public static readonly string kATTR_JISB6_44 = "JISB6_44";
        public static readonly string kATTR_JISB5_45 = "JISB5_45";
        public static readonly string kATTR_JISB4_46 = "JISB4_46";
        public static readonly string kATTR_ISOB5_65 = "ISOB5_65";
        public static readonly string kATTR_JPOSTS_71 = "JPOSTS_71";
        public static readonly string kATTR_JPOSTD_72 = "JPOSTD_72";
        public static readonly string kATTR_4X6_74 = "4X6_74";
        public static readonly string kATTR_5X8_75 = "5X8_75";
        public static readonly string kATTR_3X5_78 = "3X5_78";
        public static readonly string kATTR_MONARCH_80 = "MONARCH_80";
        public static readonly string kATTR_COM10_81 = "COM10_81";
        public static readonly string kATTR_16K_184X260_89 = "16K_184X260_89";
        public static readonly string kATTR_INTDL_90 = "INTDL_90";
        public static readonly string kATTR_INTC5_91 = "INTC5_91";
        public static readonly string kATTR_INTC6_92 = "INTC6_92";
        public static readonly string kATTR_INTB5_100 = "INTB5_100";
        /// <summary>
        /// CUSTOM_101 names no fixed size.
        /// </summary>
        public static readonly string kATTR_CUSTOM_101 = "CUSTOM_101";
        public static readonly string kATTR_ENV9_102 = "ENV9_102";
        public static readonly string kATTR_PHOTO10X15_118 = "PHOTO10X15_118";
        public static readonly string kATTR_TABLOID_EXTRA_120 = "TABLOID_EXTRA_120";
        public static readonly string kATTR_5X7_122 = "5X7_122";
        /// <summary>
        /// LETTER_R_258 and A4_R_282 are separate codes from LETTER_2 and A4_26 and do not stand
        /// for them.
        /// </summary>
        public static readonly string kATTR_LETTER_R_258 = "LETTER_R_258";
        public static readonly string kATTR_A4_R_282 = "A4_R_282";
        /// <summary>
        /// The last entry and the only text naming no size; its number is the largest code in this
        /// list.
        /// </summary>
        public static readonly string kATTR_UNKNOWN_32767 = "UNKNOWN_32767";
    }
}
