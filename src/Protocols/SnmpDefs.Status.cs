namespace MPSBilling.Protocols
{
	public partial struct SnmpDefs
	{
		/// <summary>
		/// Add-on (EIO) card in slot x: kOID_PREFIX_EIO_SLOTx + x + a kOID_POSTFIX_EIO_SLOTx_*
		/// postfix. A slot without a card has none of the objects.
		/// </summary>
		public static readonly string kOID_PREFIX_EIO_SLOTx = "1.3.6.1.4.1.11.2.3.9.4.2.1.7.1.";
		public static readonly string kOID_POSTFIX_EIO_SLOTx_TYPE = ".1.0";
		public static readonly string kOID_POSTFIX_EIO_SLOTx_MODEL_NAME = ".2.0";
		public static readonly string kOID_POSTFIX_EIO_SLOTx_MANUF_INFO = ".3.0";
	}
}
