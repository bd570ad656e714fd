using System;

namespace MPSBilling
{
	/// <summary>
	/// Super class of all custom exception classes thrown by MPS device API methods
	/// </summary>
	[Serializable]
	public abstract class DeviceQueryException : Exception
	{
		/// <summary>
		/// Gets the exception code. If the exception has a code, it should be the text up to the first space in the exception message.
		/// If this exception does not have a code, this method will return <c>null</c>.
		/// </summary>
		/// <value>The exception code.</value>
		public virtual string Code
		{
			get
			{
				// Message is split at the first space only. For example, "E42 Device busy" gives
				// the code "E42", and a message with no space gives null.
				String msg = Message, code = null;
				int spaceIndex = msg.IndexOf( ' ' );
				if ( spaceIndex != -1 )
				{
					code = msg.Substring( 0, spaceIndex );
				}
				return code;
			}
		}

		/// <summary>
		/// Gets the exception verbage. If the exception has verbage, it should be text after the first space in the exception message.
		/// If this exception does not have verbage, this method will return <c>null</c>.
		/// </summary>
		/// <value>The exception verbage.</value>
		public virtual string Verbage
		{
			get
			{
				String msg = Message, verbage = null;
				int spaceIndex = msg.IndexOf( ' ' );
				if ( spaceIndex != -1 )
				{
					// Everything after the first space is kept, inner spaces included. "E42 Device
					// busy" gives "Device busy", and a message ending in its first space gives an
					// empty string.
					verbage = msg.Substring( spaceIndex + 1 );
				}
				return verbage;
			}
		}

		public DeviceQueryException() : base() {}
		public DeviceQueryException(String msg) : base(msg) {}
	}
}
