/*
 * Collects a printer's identity, usage and supplies over HTTPS web-service requests and appends
 * them as an asset element to a result XML document. GetUsage first runs
 * getDeviceIdentificationInfo, which fills the serial, model and firmware fields that
 * addDeviceInfo later writes, so that call must come before any asset output. Each fetch builds a
 * URL for one service and goes through the virtual GetJediTicket to HttpRequest, which sends an
 * HTTP GET via XmlRestManager and returns the response text. A failed identification yields an
 * asset with an error element. After identification succeeds, the four data fetches are
 * independent, and one that fails only leaves out its CDATA node.
 */
using System;
using System.IO;
using System.Xml;

using EapNetworkLib;
using EapNetworkLib.EapLog;

using MPSBilling.Core;
using MPSBilling.Printers.Common;

namespace MPSBilling.Protocols
{
    public class WsBucket : IUsageProtocol
    {
        private static readonly ApplianceLogger Log = new ApplianceLogger(typeof(WsBucket));

        /// <summary>
        /// Only RequireValidTLSCertificate is read from these credentials; the login used for
        /// requests comes from WsDefs.
        /// </summary>
        public NetLibDeviceCredentials Credentials { get; set; }

        public string ReqModelName { get; set; }
        public string ReqSerialNumber { get; set; }
        public string ModelName { get; private set; }
        public string DeviceSerialNumber { get; private set; }

        private readonly DocumentHelper _dHelper = new DocumentHelper();
        private readonly DeviceAddress _deviceAddress;
        private readonly string _deviceGuid;
        private readonly int _getDelay;
        private bool _useHttpKeepAlives;
        private string _queriedModelNumber = "";
        private string _queriedFwVersion = "";
        private string _queriedFwDateCode = "";
        private readonly IApplianceHelper _appHelper;

        public WsBucket(IApplianceHelper appHelper, UsageDeviceAccess deviceAccess)
        {
            // This placeholder stays in the asset if identification fails before a serial is read.
            // A successful parse replaces it, with an empty string when the serial element is
            // missing.
            DeviceSerialNumber = "Invalid Serial Number";
            ModelName = "";
            _appHelper = appHelper;
            Credentials = deviceAccess.Credentials;
            _deviceAddress = deviceAccess.Address;
            _deviceGuid = deviceAccess.DeviceGuid;
            _getDelay = deviceAccess.GetDelay;
            ReqModelName = string.Empty;
            ReqSerialNumber = string.Empty;
            _useHttpKeepAlives = deviceAccess.UseHttpKeepAlives;
        }


        /// <summary>
        /// Appends one asset element to the document root of results, filling assetXmlElement with
        /// identity fields and a result element that holds either an error or the WS usage
        /// payloads. It returns normally on a DeviceQueryGeneralException during identification,
        /// but logs and rethrows any other exception, and in that case nothing is appended to the
        /// root.
        /// </summary>
        public void GetUsage(XmlDocument results, XmlElement assetXmlElement)
        {
            XmlElement root = results.DocumentElement;
            XmlElement resultElement = results.CreateElement(ApplianceDefs.kRESULT_ELEMENT);

            /* let's first verify that we actually have a 
             * real printer out there with the given information
             * get the serial number, model name, model number, firmware
             * version and firmware datecode */
            try
            {
                getDeviceIdentificationInfo();
            }
            catch (DeviceQueryGeneralException dqe)
            {
                EapMPSBillingLog.Error("wsbucket verifyDeviceAddress error:  " + dqe.Message);
                // Model and firmware fields may still hold their constructor defaults here,
                // depending on how far identification got; the serial read so far is kept.
                _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kSERIAL_NUMBER_ELEMENT, DeviceSerialNumber, results);
                // The asset id falls back to kBOGUS_DATA when the device GUID is null or empty;
                // the success path uses the same rule.
                _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kASSET_ID_ELEMENT, string.IsNullOrEmpty(_deviceGuid) ? ApplianceDefs.kBOGUS_DATA : _deviceGuid, results);
                addDeviceInfo(assetXmlElement, results);
                // The exception's code and text become an error element inside the result element,
                // which is attached under the asset, and the asset under the root.
                _appHelper.AddAssetErrorElement(resultElement, dqe.Code, dqe.Verbage, results);
                assetXmlElement.AppendChild(resultElement);
                root.AppendChild(assetXmlElement);
                Log.Log("sending an error");
                return;
            }
            catch (Exception e)
            {
                EapMPSBillingLog.Error("WsBucket - getWsUsage Unexpected error:  " + e.Message);
                throw;
            }

            var serialNumberNode = _dHelper.AddElementNode(assetXmlElement, ApplianceDefs.kSERIAL_NUMBER_ELEMENT, results);
            serialNumberNode.InnerText = DeviceSerialNumber;
            assetXmlElement.AppendChild(serialNumberNode);

            var assetIdNode = _dHelper.AddElementNode(assetXmlElement, ApplianceDefs.kASSET_ID_ELEMENT, results);
            assetIdNode.InnerText = string.IsNullOrEmpty(_deviceGuid) ? ApplianceDefs.kBOGUS_DATA : _deviceGuid;
            assetXmlElement.AppendChild(assetIdNode);

            // This empty text element carries an attribute that marks the asset as collected with
            // the kWS protocol.
            var collectProtocolTypeElement = _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kCOLLECT_PROTOCOL_ELEMENT, "", results);
            collectProtocolTypeElement.SetAttribute(ApplianceDefs.kCOLLECT_PROTOCOL_TYPE_ATTR, ApplianceDefs.kWS);

            // The same serial is written twice, once as the serial number and once as the reported
            // serial number.
            var reportedSerialNumberElement = _dHelper.AddElementNode(assetXmlElement, ApplianceDefs.kREPORTED_SERIAL_NUMBER, results);
            reportedSerialNumberElement.InnerText = DeviceSerialNumber;
            assetXmlElement.AppendChild(reportedSerialNumberElement);

            addDeviceInfo(assetXmlElement, results);
            
            // The usage element is created under resultElement, and the four fetches below add
            // their CDATA children to it.
            var wsUsageElement = _dHelper.AddElementNode(resultElement, ApplianceDefs.kWS_USAGE_ELEMENT, results);

            try
            {
                // Identification is requested a second time here, so the raw response text is
                // stored even though getDeviceIdentificationInfo already fetched and parsed it.
                string wsDeviceIdentification = getDeviceIdentification();
                _dHelper.AddCdataNode(wsUsageElement, ApplianceDefs.kWS_DEVICE_IDENTIFICATION_DATA_ELEMENT, wsDeviceIdentification, results);
            }
            catch (Exception e)
            {
                EapMPSBillingLog.Debug("wsbucket getDeviceIdentification error skipping:  " + e.Message);
            }

            try
            {
                string wsDeviceInformation = getDeviceInformation();
                _dHelper.AddCdataNode(wsUsageElement, ApplianceDefs.kWS_DEVICE_INFORMATION_DATA_ELEMENT, wsDeviceInformation, results);
            }
            catch (Exception e)
            {
                EapMPSBillingLog.Debug("wsbucket getDeviceInformation error skipping:  " + e.Message);
            }


            try
            {
                string wsDeviceUsage = getDeviceUsage();
                _dHelper.AddCdataNode(wsUsageElement, ApplianceDefs.kWS_DEVICE_USAGE_DATA_ELEMENT, wsDeviceUsage, results);
            }
            catch (Exception e)
            {
                EapMPSBillingLog.Debug("wsbucket getDeviceUsage error skipping:  " + e.Message);
            }


            try
            {
                string supplies = getSupplies();
                _dHelper.AddCdataNode(wsUsageElement, ApplianceDefs.kWS_DEVICE_SUPPLIES_DATA_ELEMENT, supplies, results);
            }
            catch (Exception e)
            {
                EapMPSBillingLog.Debug("wsbucket getSupplies error skipping:  " + e.Message);
            }

            // add the wsUsage Element to the top element
             resultElement.AppendChild(wsUsageElement);
            // add the top element to the assetXmlElement
            assetXmlElement.AppendChild(resultElement);
            // add the asset xml element to the result
            root.AppendChild(assetXmlElement);
        }

        /// <summary>
        /// Fetches and parses device identification, then firmware data, setting
        /// DeviceSerialNumber, ModelName, _queriedModelNumber, _queriedFwVersion and
        /// _queriedFwDateCode. Unparseable text makes getDocFromString throw
        /// DeviceQueryGeneralException, which aborts the rest of this method. A bad identification
        /// reply therefore leaves the firmware fields at their empty initial values, and a bad
        /// firmware reply keeps the identity already read.
        /// </summary>
        private void getDeviceIdentificationInfo()
        {
            string deviceIdentificationData = getDeviceIdentification();
            XmlDocument doc = getDocFromString(deviceIdentificationData);

            // If parsing yields null, the fields keep their earlier values.
            if (doc != null)
            {
                DeviceSerialNumber = getSerialNumberFromDoc(doc);
                ModelName = getModelNameFromDoc(doc);
                _queriedModelNumber = getModelNumberFromDoc(doc);
            }

            //Get Firmware Version and Datecode

            string fim = getFirmwareIntegrationManager();
            XmlDocument fimDoc = getDocFromString(fim);

            if ( fimDoc != null)
            {
                _queriedFwVersion = getFwVersionFromDoc(fimDoc);
                _queriedFwDateCode = getFwDateCodeFromDoc(fimDoc);
            }

        }

        private string getFwVersionFromDoc(XmlDocument doc)
        {
            // The XPath matches by local name, so the firmware document's namespace prefixes do
            // not matter; the first matching Revision element is used.
            XmlElement firmwareVersion = this._dHelper.GetFirstElementsByXPath(WsDefs.kWS_XPATH_FW_REVISION, doc);
            if (firmwareVersion == null)
            {
                // A missing element gives this placeholder text rather than an empty string.
                return "Unknown - firmware version missing";
            }
            else
            {
                // InnerXml returns the element's inner markup, so reserved characters stay
                // escaped: a text of A&B comes back as A&amp;B.
                return firmwareVersion.InnerXml;
            }

        }
        private string getFwDateCodeFromDoc(XmlDocument doc)
        {
            XmlElement firmwareDateCode = this._dHelper.GetFirstElementsByXPath(WsDefs.kWS_XPATH_FW_DATECODE, doc);
            if (firmwareDateCode == null)
            {
                return "Unknown - firmware version date code missing";
            }
            else
            {
                return firmwareDateCode.InnerXml;
            }

        }


        private string getFirmwareIntegrationManager()
        {
            string ticketUrl = WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress.HostAddress + ":"
                               + WsDefs.kWS_DEFAULT_PORT + "/fim";
            return GetJediTicket(WsDefs.kWS_FIM_SERVICE_URN, ticketUrl, WsDefs.kWS_PACKAGER_FIM_SERVICE);
        }

        private string getDeviceIdentification()
        {
            // Identification and information share the /systemconfiguration path and differ only
            // in the URN and packager id sent with the request.
            string ticketUrl = WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress.HostAddress + ":"
                               + WsDefs.kWS_DEFAULT_PORT + "/systemconfiguration";
            return GetJediTicket(WsDefs.kWS_DEVICE_IDENTIFICATION_URN, ticketUrl, WsDefs.kWS_PACKAGER_SYSTEM_CONFIG_DEVICE_IDENTIFICATION_SERVICE);
        }

        private string getDeviceInformation()
        {
            string ticketUrl = WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress.HostAddress + ":"
                               + WsDefs.kWS_DEFAULT_PORT + "/systemconfiguration";
            return GetJediTicket(WsDefs.kWS_DEVICE_INFORMATION_URN, ticketUrl, WsDefs.kWS_PACKAGER_SYSTEM_CONFIG_DEVICE_INFORMATION_SERVICE);
        }

        
        private string getSupplies()
        {
            string ticketUrl = WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress.HostAddress + ":"
                               + WsDefs.kWS_DEFAULT_PORT + "/supplies";
            return GetJediTicket(WsDefs.kWS_SUPPLIES_URN, ticketUrl, WsDefs.kWS_PACKAGER_SUPPLIES_SERVICE);
        }

        
        
        private string getDeviceUsage()
        {
            string ticketUrl = WsDefs.kWS_DEFAULT_PROTOCOL + "://" + _deviceAddress.HostAddress + ":"
                               + WsDefs.kWS_DEFAULT_PORT + "/deviceusage";
            return GetJediTicket(WsDefs.kWS_DEVICE_USAGE_URN, ticketUrl, WsDefs.kWS_PACKAGER_DEVICE_USAGE_SERVICE);
        }


        /// <summary>
        /// Parses response text without validation and turns any parse exception into a
        /// DeviceQueryGeneralException. Its message combines an error code built from the
        /// error-definition constants, a generic description and the original message, and GetUsage
        /// turns that exception into an error element.
        /// </summary>
        private XmlDocument getDocFromString(string data)
        {
            try
            {
                return this._dHelper.LoadNonValidated(data);
            }
            catch (Exception e)
            {
                EapMPSBillingLog.Error("wsbucket getDocFromString error:  " + e.Message);
                Log.Log("getDocFromString - didn't work: " + _deviceAddress);
                var code = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityError, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION);
                string desc = ApplianceDefs.kLOCAL_ERROR_DEF_UNKNOWN;
                throw new DeviceQueryGeneralException(code + " " + desc + " : " + e.Message);
            }
        }

        /// <summary>
        /// This method is virtual so a subclass can replace the transport; every service fetch in
        /// this class goes through here.
        /// </summary>
        public virtual string GetJediTicket(string urn, string url, string packagerId)
        {
            return HttpRequest(url, urn, packagerId);
        }


        /// <summary>
        /// The argument order differs from GetJediTicket: url comes first here, and packagerId
        /// arrives as ticketId.
        /// </summary>
        private string HttpRequest(string url, string urn, string ticketId)
        {
            // Only the path is taken from the URL; scheme and port are set explicitly below, and
            // _deviceAddress is passed separately to the manager.
            var ub = new UriBuilder(url);
            var setting = new XmlRestSetting(ub.Path, WsDefs.kTICKET_XPATH, ticketId, urn)
            {
                Port = 7627,
                Scheme = Uri.UriSchemeHttps,
                GetOperation = XmlRestOperationType.HttpGet
            };

            // The login comes from the fixed WsDefs defaults, whatever admin credentials the
            // device holds; only the TLS certificate requirement follows Credentials.
            setting.DeviceCredentials.AdminUserName = WsDefs.kWS_DEFAULT_USERNAME;
            setting.DeviceCredentials.AdminPassword = WsDefs.kWS_DEFAULT_PASSWORD;
            setting.DeviceCredentials.RequireValidTLSCertificate = Credentials.RequireValidTLSCertificate;
            setting.Verify = false;
            setting.Headers.Add("Content-Type", "application/soap+xml; charset=utf-8");
            setting.KeepAlive = _useHttpKeepAlives;
            // Negative delays are clamped to zero: a GetDelay of -50 becomes 0, while 250 is
            // passed through unchanged.
            setting.GetDelay = _getDelay > 0 ? _getDelay : 0;

            var mgr = new XmlRestManager();
            EapMPSBillingLog.Debug("wsbucket attempting httpRequest to " + url + "  with ticket " + ticketId);
            return mgr.GetSettingValue(_deviceAddress, setting);
        }

        /// <summary>
        /// Writes the model name, model number, firmware version and firmware date code. It is
        /// called on both the error and the success path, so it shows whatever
        /// getDeviceIdentificationInfo managed to set.
        /// </summary>
        private void addDeviceInfo(XmlElement assetXmlElement, XmlDocument doc)
        {
            _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kMODEL_NAME_ELEMENT, ModelName, doc);
            _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kMODEL_NUMBER_ELEMENT, _queriedModelNumber, doc);
            _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kFIRMWARE_VERSION_ELEMENT, _queriedFwVersion, doc);
            _dHelper.AddTextNode(assetXmlElement, ApplianceDefs.kFIRMWARE_DATECODE_ELEMENT, _queriedFwDateCode, doc);
        }

        private string getSerialNumberFromDoc(XmlDocument wsDeviceIdentification)
        {
            // Looks up the prefixed name dd:SerialNumber rather than the local name, and returns
            // an empty string when no such element is found.
            XmlElement serialNumberElement = this._dHelper.GetFirstElementsByTagName(
                        "dd:SerialNumber", wsDeviceIdentification);
            if (serialNumberElement == null)
                return string.Empty;

            return serialNumberElement.InnerXml;
        }

        private string getModelNameFromDoc(XmlDocument wsDeviceIdentification)
        {
            // Returns the MakeAndModel text as ModelName, or an empty string when that element is
            // absent.
            XmlElement makeAndModelElement = this._dHelper.GetFirstElementsByTagName(
                        "dd:MakeAndModel", wsDeviceIdentification);
            if (makeAndModelElement == null)
                return string.Empty;

            return makeAndModelElement.InnerXml;
        }

        private string getModelNumberFromDoc(XmlDocument wsDeviceIdentification)
        {
            // ProductNumber becomes the reported model number, and an empty string when it is
            // absent.
            XmlElement modelNumberElement = this._dHelper.GetFirstElementsByTagName(
                        "dd:ProductNumber", wsDeviceIdentification);

            if (modelNumberElement == null)
                return string.Empty;

            return modelNumberElement.InnerXml;
        }

    }
}
