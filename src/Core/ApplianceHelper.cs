/*
 * Builds the XML documents an appliance reports with: a usage-collection result header, per-asset
 * device details read over SNMP, error and warning entries, and an event-log request. Every
 * element is created through DocumentHelper against the XmlDocument passed in, so new nodes belong
 * to that document. Most failures are recorded as error elements inside the XML rather than
 * thrown. HadAnError carries that outcome between calls on one instance, so callers read it after
 * each step. CreateValidSnmpDevice picks and instantiates a device class by name, and
 * CreateAssetElements_SetDeviceInfo_SNMP writes that device's query results as asset elements.
 */
using System;
using System.Xml;
using EapNetworkLib.EapLog;
using MPSBilling.Printers;
using MPSBilling.Printers.Common;

namespace MPSBilling.Core
{
    public class ApplianceHelper : IApplianceHelper
    {
        /// <summary>
        /// Grows with += on each document-creation failure on this instance, so text from earlier
        /// failures stays in later headers.
        /// </summary>
        private string errorDef;
        /// <summary>
        /// Overwritten on each document-creation failure; only the latest code is written to the
        /// app error element.
        /// </summary>
        private string errorCode;

        public ApplianceHelper()
        {
            HadAnError = false;
            errorDef = "";
            errorCode = "";
        }

        /// <summary>
        /// Shared failure flag. Every error path in this class sets it, and only the constructor
        /// and the start of CreateAssetElements_SetDeviceInfo_SNMP clear it, so a true value can
        /// come from an earlier call.
        /// </summary>
        public bool HadAnError { get; private set; }

        /// <summary>
        /// Returns a usage-collection document whose root holds the appliance block with its serial
        /// number, the customer PIN and the transaction ID, in that order. If document creation
        /// throws, a bare root is added so the appliance block can still be built and an app error
        /// placed inside it.
        /// </summary>
        public XmlDocument CreateUsageCollectionHeaderAndResultDocument(string appSerialNum, string customerPin, string transactionId)
        {
            var doc = new XmlDocument();
            var dh = new DocumentHelper();
            XmlElement docRoot = null;
            try
            {
                doc = dh.CreateDocumentForUsageCollection(out docRoot);
            }
            catch (Exception ex)
            {
                HadAnError = true;
                errorCode = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityFatal, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_APPLIANCE, ApplianceDefs.kLOCAL_ERROR_CREATEDOC);
                errorDef += ApplianceDefs.kLOCAL_ERROR_DEF_CREATEDOC + " STACK-TRACE: " + ex.StackTrace;
                // The fatal entry needs a root to be recorded under.
                doc.AppendChild(doc.CreateElement(ApplianceDefs.kUSAGE_COLLECTION));
            }
            if(doc == null)
            {
                return null;
            }

            var resultElementUsageCollection = doc.DocumentElement;
            // The appliance element returned here, not the document root, is where an app error is
            // placed.
            var resultRootForUsageCollection = AddApplianceNodes(resultElementUsageCollection, appSerialNum, doc);

            dh.AddTextNode(resultElementUsageCollection, ApplianceDefs.kCUSTOMER_PIN_ELEMENT, customerPin, doc);
            dh.AddTextNode(resultElementUsageCollection, ApplianceDefs.kTRANSACTION_ID_ELEMENT, transactionId, doc);

            // HadAnError is instance-wide, so an error flagged by an earlier call on this helper
            // also adds an app error element here, using whatever errorCode and errorDef hold.
            if(HadAnError)
                AddAppErrorElement(resultRootForUsageCollection, errorCode, errorDef, doc);
            // docRoot stays null when creation failed, so the fallback root gets no xmlns
            // attribute.
            if (docRoot != null) docRoot.SetAttribute("xmlns", ApplianceDefs.kUSAGE_COLLECTION);
            return doc;
        }

        /// <summary>
        /// Fills assetElement with serial number, asset ID, collect protocol, model name and
        /// optional model number and firmware fields, querying aDevice only when the port check
        /// passes. A device query failure becomes an asset error under resultElement, and the asset
        /// is still written with fallback values; any other exception is logged and rethrown.
        /// </summary>
        public void CreateAssetElements_SetDeviceInfo_SNMP(UsageDeviceAccess deviceAccess, XmlDocument resultXmlDocument, XmlElement assetElement, XmlElement resultElement, IDevice aDevice)
        {
            var modelName = string.Empty;
            var modelNumber = string.Empty;
            var fwVersion = string.Empty;
            var fwDateCode = string.Empty;
            try
            {
                // Reset here so the port check and queries below react only to failures from this
                // call.
                HadAnError = false;
                var dh = new DocumentHelper();

                // Placeholder kept when the port check fails or the serial query throws.
                var serialNumber = ApplianceDefs.kBOGUS_DATA;

                // Checks a fixed constant rather than a value from deviceAccess; a failure skips
                // every device query below.
                ValidateJetDirectPortNumber(resultElement, ApplianceDefs.kBOGUS_EIO_PORT_NUMBER, resultXmlDocument);
                if(!HadAnError)
                {
                    try
                    {
                        // A non-empty model name already held in deviceAccess saves one device
                        // query.
                        modelName = !string.IsNullOrEmpty(deviceAccess.ModelName) ? deviceAccess.ModelName : aDevice.GetModelName();
                        modelNumber = aDevice.GetModelNumber();
                        fwVersion = aDevice.GetFwVersion();
                        fwDateCode = aDevice.GetFwDateCode();

                        // If a query throws, values read before it are kept and the rest stay
                        // empty. For example, a failure at the firmware date code still keeps the
                        // model name, model number and firmware version.
                        serialNumber = aDevice.GetSerialNumber();
                    }
                    catch (DeviceQueryException deviceQueryException)
                    {
                        EapMPSBillingLog.Error("ApplicanceHelper - createAssetElements_SetDeviceInfo_SNMP Unexpected error:  " + deviceQueryException.Message);

                        AddAssetErrorElement(resultElement, deviceQueryException.Code, deviceQueryException.Verbage, resultXmlDocument);
                        HadAnError = true;
                    }
                }

                var serialNumberElement = dh.AddElementNode(assetElement, ApplianceDefs.kSERIAL_NUMBER_ELEMENT, resultXmlDocument);
                serialNumberElement.InnerText = serialNumber;
                assetElement.AppendChild(serialNumberElement);

                var assetIDElement = dh.AddElementNode(assetElement, ApplianceDefs.kASSET_ID_ELEMENT, resultXmlDocument);
                // A null or empty GUID falls back to the same placeholder as the serial number.
                assetIDElement.InnerText = string.IsNullOrEmpty(deviceAccess.DeviceGuid) ? ApplianceDefs.kBOGUS_DATA : deviceAccess.DeviceGuid;
                assetElement.AppendChild(assetIDElement);

                var collectProto = dh.AddTextNode(assetElement, ApplianceDefs.kCOLLECT_PROTOCOL_ELEMENT, "", resultXmlDocument);
                collectProto.SetAttribute(ApplianceDefs.kCOLLECT_PROTOCOL_TYPE_ATTR, ApplianceDefs.kSNMP);

                // Model name is always written, even when empty; the three fields below are left
                // out when empty.
                dh.AddTextNode(assetElement, ApplianceDefs.kMODEL_NAME_ELEMENT, modelName, resultXmlDocument);
                if (!string.IsNullOrEmpty(modelNumber)) dh.AddTextNode(assetElement, ApplianceDefs.kMODEL_NUMBER_ELEMENT, modelNumber, resultXmlDocument);

                if (!string.IsNullOrEmpty(fwVersion)) dh.AddTextNode(assetElement, ApplianceDefs.kFIRMWARE_VERSION_ELEMENT, fwVersion, resultXmlDocument);
                if (!string.IsNullOrEmpty(fwDateCode)) dh.AddTextNode(assetElement, ApplianceDefs.kFIRMWARE_DATE_CODE_ELEMENT, fwDateCode, resultXmlDocument);
            }
            catch (Exception e)
            {
                EapMPSBillingLog.Error("ApplicanceHelper - createAssetElements_SetDeviceInfo_SNMP Unexpected error:  " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Resolves a bucket class name from the override when it is above zero, otherwise from
        /// modelName, then instantiates MPSBilling.&lt;bucket&gt; with the credentials and address
        /// as constructor arguments. Returns the configured device, or null after writing an asset
        /// error and setting HadAnError. That happens when the type is not found, the instance is
        /// not the expected template, or anything throws.
        /// </summary>
        public IDevice CreateValidSnmpDevice(UsageDeviceAccess deviceAccess, string modelName, int bucketNumberOverride, XmlElement resultElement, XmlDocument doc)
        {
            try
            {
                bool isCanon;
                bool isSharp;
                var bucketName = bucketNumberOverride > 0
                    ? DeviceSupportFile.Instance.ConvertBucketNumberToBucketName(bucketNumberOverride, out isCanon, out isSharp)
                    : DeviceSupportFile.Instance.ConvertModelToBucketName(modelName, out isCanon, out isSharp);

                EapMPSBillingLog.Debug("CreateValidSnmpDevice - bucket # - " + bucketName);

                // With a namespace-qualified name and no assembly, Type.GetType searches only the
                // calling assembly and the core library.
                var type = Type.GetType("MPSBilling." + bucketName);
                if (type != null)
                {
                    DeviceTemplate aDevice;
                    // The vendor flags come from the bucket lookup. The as-cast yields null when
                    // the created object is not that vendor's template, which leads to the error
                    // below.
                    if (isCanon)
                    {
                        // do Canon bucket
                        aDevice = Activator.CreateInstance(type, deviceAccess.Credentials, deviceAccess.Address) as CanonTemplate;
                    }
                    else if (isSharp)
                    {
                        // do Sharp bucket
                        aDevice = Activator.CreateInstance(type, deviceAccess.Credentials, deviceAccess.Address) as SharpTemplate;
                    }
                    else
                    {
                        //do HP bucket
                        aDevice = Activator.CreateInstance(type, deviceAccess.Credentials, deviceAccess.Address) as HpTemplate;
                    }

                    if (aDevice != null)
                    {
                        // The timeout comes from the access settings for every vendor.
                        aDevice.SetTimeoutMillis(deviceAccess.SnmpTimeout);
                        return aDevice;
                    }
                }
                // Reached when the type is unknown or the cast gave null, so no exception text is
                // passed.
                SetValidSnmpDeviceCreationError(deviceAccess, modelName, resultElement, doc);
            }
            catch(Exception e)
            {
                SetValidSnmpDeviceCreationError(deviceAccess, modelName, resultElement, doc, e.Message, e.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Logs, then adds an asset error whose text names the model and address. The message and
        /// the extra info are appended only when each is non-empty, so a stack trace reaches the
        /// XML only from the exception path.
        /// </summary>
        private void SetValidSnmpDeviceCreationError(UsageDeviceAccess deviceAccess, string modelName, XmlElement resultElement, XmlDocument doc, string errorMessage = "", string additionalErrorInfo = "")
        {
            EapMPSBillingLog.Error("ApplicanceHelper - createValidSnmpDevice Error for modelName: (" + modelName + ") " + errorMessage);
            var errCode = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityFatal, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION);
            var errorInfo = "CreateDevice eror for modelName (" + modelName + ") at address " + deviceAccess.Address;
            errorInfo += !string.IsNullOrEmpty(errorMessage) ? " Error: " + errorMessage : "";
            errorInfo += !string.IsNullOrEmpty(additionalErrorInfo) ? " Additional error info: " + additionalErrorInfo : "";
            AddAssetErrorElement(resultElement, errCode, errorInfo, doc);
            HadAnError = true;
        }

        /// <summary>
        /// Appends an asset error container to resultElement, holding code and definition children.
        /// </summary>
        public void AddAssetErrorElement(XmlElement resultElement, string errCode, string errDef, XmlDocument doc)
        {
            var errorElement = doc.CreateElement(ApplianceDefs.kASSET_ERROR_ELEMENT);
            resultElement.AppendChild(errorElement);
            AddErrorElements(errorElement, errCode, errDef, doc);
        }

        /// <summary>
        /// Same shape as the asset error but under the app error tag; used for document-level
        /// failures.
        /// </summary>
        public void AddAppErrorElement(XmlElement root, string errCode, string errDef, XmlDocument doc)
        {
            var errorElement = doc.CreateElement(ApplianceDefs.kAPP_ERROR_ELEMENT);
            root.AppendChild(errorElement);
            AddErrorElements(errorElement, errCode, errDef, doc);
        }

        public void AddAssetWarningElement(XmlElement root, string errCode, string errDef, XmlDocument doc)
        {
            var errorElement = doc.CreateElement(ApplianceDefs.kASSET_WARNING_ELEMENT);
            root.AppendChild(errorElement);
            AddErrorElements(errorElement, errCode, errDef, doc);
        }

        /// <summary>
        /// Writes the code child before the definition child. AddTextNode trims both and leaves a
        /// child empty when its value is null.
        /// </summary>
        private static void AddErrorElements(XmlElement root, string errCode, string errDef, XmlDocument doc)
        {
            var dh = new DocumentHelper();
            dh.AddTextNode(root, ApplianceDefs.kERRORCODE_ELEMENT, errCode, doc);
            dh.AddTextNode(root, ApplianceDefs.kERROR_DEF_ELEMENT, errDef, doc);
        }

        /// <summary>
        /// Returns the appliance element rather than toNode, so callers can attach further children
        /// such as app errors to it.
        /// </summary>
        public virtual XmlElement AddApplianceNodes(XmlElement toNode, string serialNumber, XmlDocument doc)
        {
            var dh = new DocumentHelper();
            var rootForAppNode = dh.AddElementNode(toNode, ApplianceDefs.kAPPLIANCE_XML, doc);
            dh.AddTextNode(rootForAppNode, ApplianceDefs.kSERIAL_NUMBER_XML, serialNumber, doc);
            return rootForAppNode;
        }

        /// <summary>
        /// Adds a "Missing Result Element" asset error when the result element has no children, so
        /// an empty result still carries a reason.
        /// </summary>
        public void InsureResultElementForUsageCollectionIsWellFormed(XmlElement resultElementForUsageCollection, XmlDocument doc)
        {
            if (resultElementForUsageCollection.ChildNodes.Count == 0)
            {
                var errCode = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityFatal, ErrorDefs.KMajorErrorApp,
                    ApplianceDefs.kMINOR_ERROR_USAGECOLL, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION);
                AddAssetErrorElement(resultElementForUsageCollection, errCode, "Missing Result Element", doc);
            }
        }

        /// <summary>
        /// Accepts only integers from 0 to 999 inclusive. For example, "9100" parses but fails the
        /// range check, and "abc" fails the parse. Only FormatException is caught, so an
        /// overflowing or null string throws to the caller.
        /// </summary>
        private void ValidateJetDirectPortNumber(XmlElement resultElement, string portStr, XmlDocument doc)
        {
            int port;
            try
            {
                port = int.Parse(portStr);
            }
            catch (FormatException)
            {
                var errCode = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityError, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_BAD_JETDIRECT_PORT_NUMBER);
                var errDef = ApplianceDefs.kLOCAL_ERROR_DEF_BAD_JETDIRECT_PORT_NUMBER + " : " + portStr;

                AddAssetErrorElement(resultElement, errCode, errDef, doc);
                port = 0;
                HadAnError = true;
            }

            // Reads the shared flag, so if it was already set on entry the range check is skipped.
            if(!HadAnError)
            {
                if (port < 0 || port > 999)
                {
                    var errCode = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityError, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_BAD_JETDIRECT_PORT_NUMBER);
                    var errDef = ApplianceDefs.kLOCAL_ERROR_DEF_BAD_JETDIRECT_PORT_NUMBER + " : " + portStr;

                    AddAssetErrorElement(resultElement, errCode, errDef, doc);
                    HadAnError = true;
                }
            }
        }

        /// <summary>
        /// Builds an EventLogRequest document with the appliance block, the customer PIN and an
        /// ApplianceEvent holding serial, code and description, in the order the DTD declares. Any
        /// exception is rethrown as IOException carrying only the original message.
        /// </summary>
        public virtual XmlDocument PostApplianceError(string applianceErrorCode, string errorDescription, string deviceSerialNumberIn, string customerPinIn)
        {
            try
            {
                var dh = new DocumentHelper();
                var eventDtd = new EventLogRequestDtd();

                var doc = dh.CreateDocumentWithInternalDtd(eventDtd.DtdValue);
                if (doc == null)
                {
                    return null;
                }
                // The root goes straight under the document node, after the declaration and
                // document type.
                var resultElement = dh.AddElementNode(doc, eventDtd.DocType, doc);

                // Create appliance node
                AddApplianceNodes(resultElement, deviceSerialNumberIn, doc);
                // Create CustomerPin node
                dh.AddTextNode(resultElement, ApplianceDefs.kCUSTOMER_PIN_ELEMENT, customerPinIn, doc);
                // Create ApplianceEvent node
                var eventRoot = dh.AddElementNode(resultElement, "ApplianceEvent", doc);
                dh.AddTextNode(eventRoot, "ApplianceSerialNumber", deviceSerialNumberIn, doc);
                dh.AddTextNode(eventRoot, "ErrorCode", applianceErrorCode, doc);
                dh.AddTextNode(eventRoot, "ErrorDescription", errorDescription, doc);
                return doc;
            }
            catch (Exception ex)
            {
                throw new System.IO.IOException("unable to report error: failed to create EventLogRequest " + ex.Message);
            }
        }
    }
}
