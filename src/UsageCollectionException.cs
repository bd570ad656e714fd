/*
 * Exception whose Code and Verbage properties split Message at its first space, so "401 bad login"
 * gives "401" and "bad login". A message with no space yields null for both. Unlike the other two
 * exception types, it declares no serialVersionUID field.
 */
using System;

namespace MPSBilling
{
	//----------------------------------------------------------------------
	[Serializable]
	public class UsageCollectionException : System.Exception
	{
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
		public UsageCollectionException() : base()
		{
		}
		
		//-----
		public UsageCollectionException(System.String msg) : base(msg)
		{
		}
	}
	//----------------------------------------------------------------------
}
