/*
 * Exception whose Code property returns the text of Message before the first space, and whose
 * Verbage property returns the text after it. A message with no space gives null for both, so "E7"
 * yields no Code; "E7 model not handled" gives "E7" and "model not handled".
 */
using System;

namespace MPSBilling
{
	//----------------------------------------------------------------------
	[Serializable]
	public class UnsupportedDeviceException : System.Exception
	{
		//-----
		private const long serialVersionUID = 4050482309474039097L;
		
		//-----
		public virtual string Code
		{
			get
			{
				string msg = Message;
				
				System.String code = null;
				
				int i = msg.IndexOf(' ');
				if (i != - 1)
				{
					code = msg.Substring(0, i);
				}
				
				return code;
			}
			
		}
		public virtual string Verbage
		{
			get
			{
				string msg = Message;
				
				System.String verbage = null;
				
				int i = msg.IndexOf(' ');
				if (i != - 1)
				{
					verbage = msg.Substring(i + 1);
				}
				
				return verbage;
			}
			
		}

		//-----
		public UnsupportedDeviceException() : base()
		{
		}
		
		//-----
		public UnsupportedDeviceException(System.String msg) : base(msg)
		{
		}
	}
	//----------------------------------------------------------------------
}
