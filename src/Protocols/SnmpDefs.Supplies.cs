namespace MPSBilling.Protocols
{
	public partial struct SnmpDefs
	{
		/// <summary>
		/// prtAlertGroupIndex: the index, within its group, of the subunit an alert is about (for
		/// the marker-supplies group, the supply index).
		/// </summary>
		public static readonly string kOID_PRTALERT_GROUP_INDEX = "1.3.6.1.2.1.43.18.1.1.5";

		/// <summary>
		/// Consumable status objects of a supply: prefixes followed by the supply index and ".0".
		/// </summary>
		public static readonly string kOID_CONSUMABLE_STATUS_CARTRIDGE_MODEL = "1.3.6.1.4.1.11.2.3.9.4.2.1.4.1.10.1.";
		public static readonly string kOID_CONSUMABLE_STATUS_TOTAL_CAPACITY = "1.3.6.1.4.1.11.2.3.9.4.2.1.4.1.10.2.";
		public static readonly string kOID_CONSUMABLE_STATUS_MANUFACTURING_DATE = "1.3.6.1.4.1.11.2.3.9.4.2.1.4.1.10.3.";
		public static readonly string kOID_CONSUMABLE_STATUS_SERIAL_NUMBER = "1.3.6.1.4.1.11.2.3.9.4.2.1.4.1.10.4.";
		public static readonly string kOID_CONSUMABLE_STATUS_MANUFACTURING_DIGITAL_SIGNATURE = "1.3.6.1.4.1.11.2.3.9.4.2.1.4.1.10.5.";
	}
}
