/*
 * Exception type that DoTonerInfoQueries catches in order to drop a toner color. Code and Verbage
 * split Message at its first space, so "E12 no reply" gives Code "E12" and Verbage "no reply".
 */
using System;

namespace MPSBilling
{
	//----------------------------------------------------------------------
	[Serializable]
	public class NoDataAddedException : System.Exception
	{
		private const long serialVersionUID = 3256718502789657654L;

		//-----
		public virtual string Code
		{
			get
			{
				string msg = Message;
				string code = null;

				// With no space, both properties return null rather than the whole message; a
				// trailing space, as in "E12 ", gives an empty Verbage.
				int i = msg.IndexOf(' ');
				if (i != - 1)
				{
					code = msg.Substring(0, i);
				}

				return code;
			}
		}

		//-----
		public virtual string Verbage
		{
			get
			{
				string msg = Message;
				string verbage = null;

				int i = msg.IndexOf(' ');
				if (i != - 1)
				{
					verbage = msg.Substring(i + 1);
				}

				return verbage;
			}
		}

		//-----
		public NoDataAddedException() : base()
		{
		}

		//-----
		public NoDataAddedException(System.String msg) : base(msg)
		{
		}
	}
	//----------------------------------------------------------------------
}
