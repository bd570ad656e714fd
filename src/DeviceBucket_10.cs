/*
 * Fills PageCountsPile with two page-count elements, print/all/total via queryDeskJetPageCount and
 * print/color/total via queryColorPageCount, guarded by PageCountsQueried.
 */
using MPSBilling.Printers.Common;
using MPSBilling;

namespace MPSBilling
{
    public class DeviceBucket_10:HpTemplate
    {
        public DeviceBucket_10(EapNetworkLib.NetLibDeviceCredentials credentials, EapNetworkLib.DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {

        }

        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                //--create a pile to hold all elements
                PageCountsPile = new Pile();
                TrackedInfo responseElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                queryDeskJetPageCount(responseElement);
                PageCountsPile.addElement(responseElement);

                // responseElement is reassigned only after the first element is in the pile, so
                // each query writes into its own element.
                responseElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                queryColorPageCount(responseElement);
                PageCountsPile.addElement(responseElement);

                // Set last, so a query that throws leaves the flag false and the next call starts
                // over with a new pile.
                PageCountsQueried = true;
            }
        }
    }
}
