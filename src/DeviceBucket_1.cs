/*
 * Gathers page counts into one print/all/total element, filled by QueryEnginePageCount and then
 * queryDuplexPageCount, and stores it in PageCountsPile, guarded by PageCountsQueried.
 */
using MPSBilling.Printers.Common;

namespace MPSBilling
{
    public class DeviceBucket_1: HpTemplate
    {
        public DeviceBucket_1(EapNetworkLib.NetLibDeviceCredentials credentials, EapNetworkLib.DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {

        }

        protected internal override void DoPageCountQueries()
        {
            // The flag is set only after both queries return, so an exception leaves it false and
            // a later call rebuilds the pile from scratch.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                TrackedInfo responseElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                QueryEnginePageCount(responseElement);
                queryDuplexPageCount(responseElement);
                PageCountsPile.addElement(responseElement);
                PageCountsQueried = true;
            }
        }
    }
}
