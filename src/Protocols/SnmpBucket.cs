/*
 * Collects a device's usage over SNMP and writes it as XML under an asset element. GetUsage asks
 * the shared helper for a device built from the stored access data; with no device it attaches
 * only the result element it gave the helper. With a device, getSNMP_Usage adds the asset's device
 * info, reads the four data sets, and fills a usage element with toner, consumable, page-count and
 * EIO sections in that order. Failures become error entries in the result. The result is attached
 * and the device's SNMP manager released on every path. The static helpers copy only the elements,
 * attributes and values that are present.
 */
using System;
using System.Diagnostics;
using System.Xml;
using MPSBilling;
using MPSBilling.Core;
using MPSBilling.Printers.Common;
using EapNetworkLib.EapLog;

namespace MPSBilling.Protocols
{
    public class SnmpBucket : IUsageProtocol
    {

        /// <summary>
        /// Shared helper that creates the device, writes device info and error elements, and
        /// exposes the HadAnError flag checked after the device info step.
        /// </summary>
        private readonly IApplianceHelper _applianceHelper;
        /// <summary>
        /// Source of the model name and bucket id used to build the device.
        /// </summary>
        private readonly UsageDeviceAccess _deviceAccess;

        /// <summary>
        /// Both arguments must be non-null by the time GetUsage runs, since it dereferences them
        /// without checks.
        /// </summary>
        public SnmpBucket(IApplianceHelper applianceHelper, UsageDeviceAccess deviceAccess)
        {
            _applianceHelper = applianceHelper;
            _deviceAccess = deviceAccess;
        }

        /// <summary>
        /// Gets usage for appliance using SNMP bucketeer.
        /// </summary>
        /// <param name="results">Results</param>
        /// <param name="assetElement">Asset Element</param>
        public void GetUsage(XmlDocument results, XmlElement assetElement)
        {
            // This element is passed to the helper and is attached to the asset only when no
            // device comes back. On success getSNMP_Usage builds and attaches its own result
            // element instead.
            XmlElement assetResultElement = results.CreateElement(ApplianceDefs.kRESULT_ELEMENT);
            // ModelName is trimmed before use, so it must not be null. A NullReferenceException
            // here is not caught anywhere in this class.
            IDevice usageDev = _applianceHelper.CreateValidSnmpDevice(_deviceAccess,
                _deviceAccess.ModelName.Trim(),
                _deviceAccess.BucketId,
                assetResultElement,
                results);

            if (null != usageDev)
            {
                // Runs before getSNMP_Usage, so this query completes before any device data is
                // read or written out.
                usageDev.QueryCompositeSnmpOidsValues();
                getSNMP_Usage(_deviceAccess, results, assetElement, usageDev);
            }
            else
            {
                // add error element and bail;
                assetElement.AppendChild(assetResultElement);
            }
        }


        /// <summary>
        /// Gets SNMP usage.
        /// </summary>
        /// <param name="deviceAccess">Device Access</param>
        /// <param name="results">Results</param>
        /// <param name="assetElement">Asset Element</param>
        /// <param name="device">Device</param>
        private void getSNMP_Usage(UsageDeviceAccess deviceAccess,
                                        XmlDocument results,
                                        XmlElement assetElement,
                                        IDevice device)
        {
            EapMPSBillingLog.Debug("UsageCollector - Entering getSNMP_Usage");
            // The elapsed time covers the whole method, including the finally block, and is logged
            // when the method exits.
            Stopwatch stopWatch = Stopwatch.StartNew();

            XmlElement resultElement = results.CreateElement(ApplianceDefs.kRESULT_ELEMENT);

            try
            {
                // Device info is written before any usage is collected.
                _applianceHelper.CreateAssetElements_SetDeviceInfo_SNMP(deviceAccess,
                                                                            results,
                                                                            assetElement,
                                                                            resultElement,
                                                                            device);
                // The flag is read from the shared helper right after the call. When it is set, no
                // usage element is built, and the finally block still attaches resultElement.
                if (_applianceHelper.HadAnError) return;
                try
                {
                    // All four data sets are read before any XML is generated. An exception here
                    // leaves resultElement with only an error entry.
                    DoUsageCollection(device);

                    XmlElement usageElement = results.CreateElement(ApplianceDefs.kUSAGE_ELEMENT);
                    // The usage element is attached before it is filled. If a generator throws
                    // partway, the partly filled usage element stays in the result next to the
                    // error entry.
                    resultElement.AppendChild(usageElement);

                    GenerateTonerXml(device, results, usageElement);
                    GenerateConsumablesXml(device, results, usageElement);
                    GeneratePageCountsXml(device, results, usageElement);
                    GenerateEioInfoXml(device, results, usageElement);

                    // Appending again in the finally leaves a single child, because
                    // XmlNode.AppendChild first removes a node that is already in the tree.
                    assetElement.AppendChild(resultElement);
                }
                catch (UsageCollectionException ex)
                {
                    EapMPSBillingLog.Error("UsageCollector - getSNMP_Usage Unexpected error:  " + ex.Message);
                    // A UsageCollectionException carries its own code and text, which are recorded
                    // as given.
                    _applianceHelper.AddAssetErrorElement(resultElement, ex.Code, ex.Verbage, results);
                }
                catch (Exception ex)
                {
                    EapMPSBillingLog.Error("UsageCollector - getSNMP_Usage Unexpected error:  " + ex.Message);
                    // Any other exception is recorded with fatal severity and an unknown-exception
                    // code. The detail text holds the exception's full string and its stack trace.
                    string errorString = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityFatal,
                        ErrorDefs.KMajorErrorApp,
                        ApplianceDefs.kMINOR_ERROR_USAGECOLL,
                        ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION);
                    _applianceHelper.AddAssetErrorElement(resultElement, errorString, "Exception: " + ex + " STACK-TRACE: " + ex.StackTrace, results);
                }
            }
            finally
            {
                // The result, with its usage or its error entry, joins the asset and the SNMP manager
                // is released on every exit path, including the early return and both error paths.
                assetElement.AppendChild(resultElement);
                if (null != device)
                {
                    device.DestroySnmpMgr();
                }
                stopWatch.Stop();
                EapMPSBillingLog.DebugFormat("UsageCollector - Exiting getSNMP_Usage, elapsed time -> {0}", stopWatch.Elapsed);
            }
        }

        /// <summary>
        /// Writes one toner element per pile entry, with the color as an attribute when present and
        /// each listed child only when the entry has it. The cartridge validation supply data
        /// element is always added to each toner element, even when none of its seven children
        /// exist, so it can be empty.
        /// </summary>
        private static void GenerateTonerXml(IDevice usageDev, XmlDocument results, XmlNode usageElement)
        {

            Pile tonerInfos = usageDev.TonerInfoPile;
            tonerInfos.resetIterator();
            while (tonerInfos.hasMoreElements())
            {
                TrackedInfo toner = tonerInfos.nextElement();
                XmlElement tonerInfo = results.CreateElement(ApplianceDefs.kTONERINFOS_ELEMENT);
                usageElement.AppendChild(tonerInfo);

                TransferAttribute(toner, tonerInfo, ApplianceDefs.kTONERCOLOR_ATTRIBUTE);

                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERLEVEL_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERLEVELSECONDARY_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERLEVELTERTIARY_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERCOVERAGE_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERCONTROLPANELSTATESECONDARY_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kTONERCONTROLPANELSTATETERTIARY_ELEMENT);
                CreateElementAndTransferValue(toner, results, tonerInfo, ApplianceDefs.kCARTRIDGE_AUTHENTICATION_ELEMENT);

                XmlElement cartridgeValidationSupplyData = results.CreateElement(ApplianceDefs.kCARTRIDGE_VALIDATION_SUPPLY_DATA_ELEMENT);
                tonerInfo.AppendChild(cartridgeValidationSupplyData);

                CreateElementAndTransferValue(toner, results, cartridgeValidationSupplyData, ApplianceDefs.kCONSUMABLE_STATUS_CARTRIDGE_MODEL_ELEMENT);
                CreateElementAndTransferValue(toner, results, cartridgeValidationSupplyData, ApplianceDefs.kCONSUMABLE_STATUS_TOTAL_CAPACITY_ELEMENT);
                CreateElementAndTransferValue(toner, results, cartridgeValidationSupplyData, ApplianceDefs.kCONSUMABLE_STATUS_MANUFACTURING_DATE_ELEMENT);
                CreateElementAndTransferValue(toner, results, cartridgeValidationSupplyData, ApplianceDefs.kCONSUMABLE_STATUS_SERIAL_NUMBER_ELEMENT);
                CreateElementAndTransferValue(toner, results, cartridgeValidationSupplyData, ApplianceDefs.kCONSUMABLE_STATUS_MANUFACTURING_DIGITAL_SIGNATURE_ELEMENT);
                CreateElementAndTransferValue(toner, results, cartridgeValidationSupplyData, ApplianceDefs.kCONSUMABLE_CURRENT_STATE_ELEMENT);

                CreateElementAndTransferValue(toner, results, cartridgeValidationSupplyData, ApplianceDefs.kFIRMWARE_DATE_CODE_ELEMENT);
            }
        }

        /// <summary>
        /// Writes one EIO element per pile entry, holding slot, type, model name and manufacturer
        /// info children where present. It adds no attributes.
        /// </summary>
        private static void GenerateEioInfoXml(IDevice usageDev, XmlDocument results, XmlNode usageElement)
        {
            Pile eioInfos = usageDev.EioInfoPile;
            eioInfos.resetIterator();

            while (eioInfos.hasMoreElements())
            {
                TrackedInfo eioInfo = eioInfos.nextElement();
                XmlElement eioInfoElement = results.CreateElement(ApplianceDefs.kEIOINFO_ELEMENT);
                usageElement.AppendChild(eioInfoElement);

                CreateElementAndTransferValue(eioInfo, results, eioInfoElement, ApplianceDefs.kEIO_SLOT_ELEMENT);
                CreateElementAndTransferValue(eioInfo, results, eioInfoElement, ApplianceDefs.kEIO_TYPE_ELEMENT);
                CreateElementAndTransferValue(eioInfo, results, eioInfoElement, ApplianceDefs.kEIO_MODEL_NAME_ELEMENT);
                CreateElementAndTransferValue(eioInfo, results, eioInfoElement, ApplianceDefs.kEIO_MANUF_INFO_ELEMENT);
            }
        }

        private static void GenerateConsumablesXml(IDevice usageDev, XmlDocument results, XmlNode usageElement)
        {
            // A null parent throws ArgumentNullException, which the general catch in getSNMP_Usage
            // records as a fatal error entry.
            if (usageElement == null) { throw new ArgumentNullException("usageElement"); }

            // One consumable element is written per entry, with the maintenance kit type attribute
            // and up to three children.
            Pile consumables = usageDev.ConsumablesPile;

            consumables.resetIterator();

            while (consumables.hasMoreElements())
            {
                TrackedInfo consumable = consumables.nextElement();
                XmlElement consumableInfo = results.CreateElement(ApplianceDefs.kCONSUMABLE_ELEMENT);
                usageElement.AppendChild(consumableInfo);

                TransferAttribute(consumable, consumableInfo, ApplianceDefs.kMAINTENANCE_KIT_TYPE_ATTRIBUTE);

                CreateElementAndTransferValue(consumable, results, consumableInfo, ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT);
                CreateElementAndTransferValue(consumable, results, consumableInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT);
                CreateElementAndTransferValue(consumable, results, consumableInfo, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT);
            }
        }

        /// <summary>
        /// Writes one page-count element per pile entry, carrying up to three attributes: output
        /// type, marking type and media type.
        /// </summary>
        private static void GeneratePageCountsXml(IDevice usageDev, XmlDocument results, XmlNode usageElement)
        {
            Pile pageCounts = usageDev.PageCountsPile;
            pageCounts.resetIterator();
            while (pageCounts.hasMoreElements())
            {
                TrackedInfo pageCount = pageCounts.nextElement();
                XmlElement pageCountInfo = results.CreateElement(ApplianceDefs.kPAGECOUNTS_ELEMENT);
                usageElement.AppendChild(pageCountInfo);

                TransferAttribute(pageCount, pageCountInfo, ApplianceDefs.kHARDCOPYOUTPUTTYPE_ATTRIBUTE);
                TransferAttribute(pageCount, pageCountInfo, ApplianceDefs.kMARKINGTYPE_ATTRIBUTE);
                TransferAttribute(pageCount, pageCountInfo, ApplianceDefs.kMEDIATYPE_ATTRIBUTE);

                // The total page count is handled by hand rather than through
                // CreateElementAndTransferValue, because it carries a source attribute as well as
                // a value. The other counts copy only a value.
                TrackedInfo totalPageCountElement = pageCount.getElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT);
                if (null != totalPageCountElement)
                {
                    XmlElement totalPageCountInfo = results.CreateElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT);
                    pageCountInfo.AppendChild(totalPageCountInfo);

                    TransferAttribute(totalPageCountElement, totalPageCountInfo, ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE);

                    TransferValue(totalPageCountElement, totalPageCountInfo);
                }

                CreateElementAndTransferValue(pageCount, results, pageCountInfo, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT);
                CreateElementAndTransferValue(pageCount, results, pageCountInfo, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT);
                CreateElementAndTransferValue(pageCount, results, pageCountInfo, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT);
                CreateElementAndTransferValue(pageCount, results, pageCountInfo, ApplianceDefs.kSIMPLEXCOUNT_ELEMENT);
                CreateElementAndTransferValue(pageCount, results, pageCountInfo, ApplianceDefs.kSIMPLEXUNIT_ELEMENT);
                CreateElementAndTransferValue(pageCount, results, pageCountInfo, ApplianceDefs.kDUPLEXCOUNT_ELEMENT);
                CreateElementAndTransferValue(pageCount, results, pageCountInfo, ApplianceDefs.kDUPLEXUNIT_ELEMENT);
                CreateElementAndTransferValue(pageCount, results, pageCountInfo, ApplianceDefs.kACCENT_THRESHOLD_ELEMENT);
            }
        }

        /// <summary>
        /// Looks up a child by elementName and, only if it exists, creates an output element with
        /// that same name, so output names always match lookup names. For example, a found child
        /// whose Value is null still yields an empty element, while a missing child yields nothing.
        /// </summary>
        private static void CreateElementAndTransferValue(IAssetInfo trackedInfo, XmlDocument results, XmlNode parentElement, string elementName)
        {
            TrackedInfo trackedElement = trackedInfo.getElement(elementName);
            if (null != trackedElement)
            {
                XmlElement xmlElement = results.CreateElement(elementName);
                parentElement.AppendChild(xmlElement);
                TransferValue(trackedElement, xmlElement);
            }
        }

        /// <summary>
        /// Sets the attribute only when it is found. An empty string is still written, as an empty
        /// attribute.
        /// </summary>
        private static void TransferAttribute(IAssetInfo trackedInfo, XmlElement xmlElement, string attribute)
        {
            string foundAttribute = trackedInfo.getAttribute(attribute);
            if (null != foundAttribute)
            {
                xmlElement.SetAttribute(attribute, foundAttribute);
            }
        }

        /// <summary>
        /// A null value leaves the element untouched. A non-null value replaces any existing
        /// content through InnerText.
        /// </summary>
        private static void TransferValue(IAssetInfo trackedInfo, XmlNode xmlElement)
        {
            string foundValue = trackedInfo.Value;
            if (null != foundValue)
            {
                xmlElement.InnerText = foundValue;
            }
        }

        /// <summary>
        /// Each property is read only for what its getter does, and the value is discarded. The
        /// fixed order, with a log line after each read, shows which read was last reached if one
        /// throws.
        /// </summary>
        private static void DoUsageCollection(IDevice usageDev)
        {
            EapMPSBillingLog.Debug("UsageCollector - doUsageCollection - start - Getting TonerInfos next");
            _ = usageDev.TonerInfos;
            EapMPSBillingLog.Debug("UsageCollector - doUsageCollection - after  TonerInfos");

            _ = usageDev.Consumables;
            EapMPSBillingLog.Debug("UsageCollector - doUsageCollection - after  Consumables");

            _ = usageDev.PageCounts;
            EapMPSBillingLog.Debug("UsageCollector - doUsageCollection - after  PageCounts");

            _ = usageDev.EioInfo;
            EapMPSBillingLog.Debug("UsageCollector - doUsageCollection - done collectiong data");
        }

    }
}
