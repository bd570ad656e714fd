/*
 * Reads a single print page count and the black and tri-colour ink levels for a device through
 * HpTemplate helpers. Each Do*Queries method runs once behind its Queried flag, fills a new Pile,
 * and adds a toner info only when its ink level query returns without NoDataAddedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MPSBilling
{
	using EapNetworkLib;
	using MPSBilling.Printers.Common;
	using MPSBilling.Protocols;

	public class DeviceBucket_46 : HpTemplate
	{
		//additional buckets to query
		static string[] bucketLevelOidsToQuery = { SnmpDefs.kOID_BLACK_INK_LEVEL, SnmpDefs.kOID_TRI_INK_LEVEL };

		public DeviceBucket_46(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress) { }

		/// <summary>
		/// do all the page count queries for this bucket
		/// </summary>
		protected internal override void DoPageCountQueries()
		{
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile();

				TrackedInfo onePageCountGroup = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

				// The single print/all/total group is filled by the DeskJet page count query; no
				// per-size or colour counts are read.
				queryDeskJetPageCount(onePageCountGroup);

				PageCountsPile.addElement(onePageCountGroup);

				PageCountsQueried = true;
			}
		}

		/// <summary>
		/// do all the toner info queries for this bucket
		/// </summary>
		protected internal override void DoTonerInfoQueries()
		{
			if (!TonerInfosQueried)
			{
				TonerInfoPile = new Pile();

				TrackedInfo black = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
				TrackedInfo colorPack = CreateTonerInfo(ApplianceDefs.kATTR_TRI);

				// Each colour has its own try, so a missing black level does not stop the
				// tri-colour query.
				bool foundBlack = false;
				try
				{
					queryInkLevel(black, SnmpDefs.kOID_BLACK_INK_LEVEL, "kOID_BLACK_INK_LEVEL");
					foundBlack = true;
				}
				catch (NoDataAddedException)
				{
				}

				bool foundColorPack = false;
				try
				{
					queryInkLevel(colorPack, SnmpDefs.kOID_TRI_INK_LEVEL, "kOID_TRI_INK_LEVEL");
					foundColorPack = true;
				}
				catch (NoDataAddedException)
				{
				}

				if (foundBlack)
				{
					TonerInfoPile.addElement(black);
				}

				if (foundColorPack)
				{
					TonerInfoPile.addElement(colorPack);
				}

				TonerInfosQueried = true;
			}
		}

		/// <summary>
		/// Turns each level OID into a Get operation tuple, then appends the OIDs used by the
		/// DeskJet page count query.
		/// </summary>
		private void PopulateListWithSnmpGetOids()
		{
			OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.Get, x)));
			OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
		}
	}
}
