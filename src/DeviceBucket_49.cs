using System;
using System.Linq;

using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;


namespace MPSBilling
{
	/// <summary>
	/// DeviceScript for HP DJ5500
	/// Inherits from the base class and overrides the functions
	/// that it needs to.  Most functions don't need to be overridden
	/// and it just inherits the functionality in the base class.
	/// </summary>
	public class DeviceBucket_49 : HpTemplate
	{
		/// <summary>
		/// These level OIDs feed the batch list built in PopulateListWithSnmpGetOids, one GET per
		/// ink color.
		/// </summary>
		private static string[] bucketLevelOidsToQuery = new string[]{SnmpDefs.kOID_DJ5500_BLACK_INK_LEVEL, 
                    SnmpDefs.kOID_DJ5500_CYAN_INK_LEVEL, SnmpDefs.kOID_DJ5500_MAGENTA_INK_LEVEL, 
                    SnmpDefs.kOID_DJ5500_YELLOW_INK_LEVEL, SnmpDefs.kOID_DJ5500_LIGHT_CYAN_INK_LEVEL,
                    SnmpDefs.kOID_DJ5500_LIGHT_MAGENTA_INK_LEVEL};

		/// <summary>
		/// The constructor adds no OIDs to the batch list, unlike the other buckets.
		/// </summary>
		public DeviceBucket_49(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base( credentials, deviceAddress)
		{
		}

		/// <summary>
		/// Reports a single ALL total with a placeholder value; the image-count source attribute
		/// tells consumers where the count came from.
		/// </summary>
		protected override internal void DoPageCountQueries()
		{
			if (PageCountsQueried == false)
			{
				PageCountsPile = new Pile();

				// This Printer will only report Total Page Count since it only has 1 OID for page count
				TrackedInfo pageCounts = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

				TrackedInfo pageCountAttributes = new TrackedInfo();
				// The value is a placeholder and is not used; the source attribute is what
				// matters.
				pageCountAttributes.Value = "0"; //not actually used for anything
				pageCountAttributes.setAttribute( ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_IMAGECOUNT);

				pageCounts.setElement( ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, pageCountAttributes);
				
				PageCountsPile.addElement(pageCounts);

				// Everything else will be reported as 0 because there is no other page count or paper usage available to query
				PageCountsQueried = true;
			}
		}
		
		/// <summary>
		/// Six inks, each in its own try block; an ink is reported only when its level query
		/// succeeded.
		/// </summary>
		protected override internal void DoTonerInfoQueries()
		{
			if (TonerInfosQueried == false)
			{
				TonerInfoPile = new Pile();

				TrackedInfo black = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
				TrackedInfo cyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
				TrackedInfo magenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
				TrackedInfo yellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
				TrackedInfo lightCyan = CreateTonerInfo(ApplianceDefs.kATTR_LIGHT_CYAN);
				TrackedInfo lightMagenta = CreateTonerInfo(ApplianceDefs.kATTR_LIGHT_MAGENTA);
				
				bool addBlack = false;

				try
				{
					// The following printer will report its ink level in the following form: "Level 1-4", ("4" = full, "3" = full, "2" = low", "1" = empty)
					//  This, however, is weird because there are only those 4 levels, the "Empty" ink level (1) has to be reported as a 4 but may not be (sometimes reports as a 3)
					// The common code attempts to turn it into a percentage, but most of the time the empty (1) will end up being 75% when used by the common code
					queryInkLevel(black, SnmpDefs.kOID_DJ5500_BLACK_INK_LEVEL, "kOID_DJ5500_BLACK_INK_LEVEL");
					addBlack = true;

					// Verification indexes "1" to "6" follow the order black, cyan, magenta,
					// yellow, light cyan, light magenta and must match the OIDs listed below.
					RetrieveCartridgeVerificationInfo(black, "1");
				}
				catch (NoDataAddedException)
				{
					// Fine, proceed.  These metrics aren't supported on some models.
				}

				bool addCyan = false;

				try
				{
					queryInkLevel(cyan, SnmpDefs.kOID_DJ5500_CYAN_INK_LEVEL, "kOID_DJ5500_CYAN_INK_LEVEL");
					addCyan = true;

					RetrieveCartridgeVerificationInfo(cyan, "2");
				}
				catch (NoDataAddedException)
				{
					// Fine, proceed.  These metrics aren't supported on some models.
				}
				
				bool addMagenta = false;

				try
				{
					queryInkLevel(magenta, SnmpDefs.kOID_DJ5500_MAGENTA_INK_LEVEL, "kOID_DJ5500_MAGENTA_INK_LEVEL");
					addMagenta = true;

					RetrieveCartridgeVerificationInfo(magenta, "3");
				}
				catch (NoDataAddedException)
				{
					// Fine, proceed.  These metrics aren't supported on some models.
				}

				bool addYellow = false;

				try
				{
					queryInkLevel(yellow, SnmpDefs.kOID_DJ5500_YELLOW_INK_LEVEL, "kOID_DJ5500_YELLOW_INK_LEVEL");
					addYellow = true;

					RetrieveCartridgeVerificationInfo(yellow, "4");
				}
				catch (NoDataAddedException)
				{
					// Fine, proceed.  These metrics aren't supported on some models.
				}

				bool addLightCyan = false;
				try
				{
					queryInkLevel(lightCyan, SnmpDefs.kOID_DJ5500_LIGHT_CYAN_INK_LEVEL, "kOID_DJ5500_LIGHT_CYAN_INK_LEVEL");
					addLightCyan = true;

					RetrieveCartridgeVerificationInfo(lightCyan, "5");
				}
				catch (NoDataAddedException)
				{
					// Fine, proceed.  These metrics aren't supported on some models.
				}

				bool addLightMagenta = false;
				try
				{
					queryInkLevel(lightMagenta, SnmpDefs.kOID_DJ5500_LIGHT_MAGENTA_INK_LEVEL, "kOID_DJ5500_LIGHT_MAGENTA_INK_LEVEL");
					addLightMagenta = true;

					RetrieveCartridgeVerificationInfo(lightMagenta, "6");
				}
				catch (NoDataAddedException)
				{
					// Fine, proceed.  These metrics aren't supported on some models.
				}


				if (addBlack)
				{
					TonerInfoPile.addElement(black);
				}

				if (addCyan)
				{
					TonerInfoPile.addElement(cyan);
				}

				if (addMagenta)
				{
					TonerInfoPile.addElement(magenta);
				}

				if (addYellow)
				{
					TonerInfoPile.addElement(yellow);
				}

				if (addLightCyan)
				{
					TonerInfoPile.addElement(lightCyan);
				}

				if (addLightMagenta)
				{
					TonerInfoPile.addElement(lightMagenta);
				}

				TonerInfosQueried = true;
			}
		}

		//----------
		// OidsListToQuery Population
		//----------

		private void PopulateListWithSnmpGetOids()
		{
			// Each level OID is queued as a plain SNMP GET; verification OIDs for indexes 1 to 6
			// follow.
			OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.GetOperation, x)));

			OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
			OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
			OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
			OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));
			OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("5"));
			OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("6"));
		}
	}
}
