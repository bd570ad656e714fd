/*
 * Base for types that emit an XML declaration followed by a DOCTYPE whose internal subset is built
 * from DocType and DtdValue.
 */
namespace MPSBilling.Core
{
    public abstract class AbstractXmlDtd
    {
        protected internal virtual string DocType { get; set; }

        protected internal virtual string DtdValue { get; set; }

        public virtual string ObjectType => DocType;

        public string ToXmlString()
        {
            return "<?xml version='1.0' ?>" + "<!DOCTYPE " + DocType + " [" + DtdValue + " ]>";
        }

        protected AbstractXmlDtd()
        {
        }
    }
}
