/*
 * A record holding one string Value plus two synchronized Hashtables, created on first use: string
 * attributes and named child elements. Getters return null before the matching setter has run and
 * for absent keys, and setting an existing key overwrites its value. getElement casts each stored
 * value to TrackedInfo, so only TrackedInfo values should be passed to setElement.
 */
using System;
using System.Collections;

namespace MPSBilling
{
	//------------------------------------------------------------------
	public class TrackedInfo:IAssetInfo
	{
		virtual public string Value
		{
			get
			{
				return _value;
			}
			
			set
			{
				_value = value;
			}
			
		}

		protected internal string _value;
		protected internal Hashtable _attributes;
		protected internal Hashtable _elements;
		
		//-----
		public TrackedInfo()
		{
		}

		//-----
		public virtual string getAttribute(string key)
		{
			if (_attributes == null)
			{
				return null;
			}
			return (string) _attributes[key];
		}

		//-----
		public virtual void setAttribute(System.String key, System.String value)
		{
			createAttributesTableIfNeeded();
			_attributes[key] = value;
		}

		//-----
		public virtual TrackedInfo getElement(string key)
		{
			if (_elements == null)
			{
				return null;
			}
			return (TrackedInfo) _elements[key];
		}

		//-----
		public virtual void setElement(System.String key, System.Object value)
		{
			createElementsTableIfNeeded();
			_elements[key] = value;
		}

		//-----
		private void createAttributesTableIfNeeded()
		{
			if (_attributes == null)
			{
				_attributes = Hashtable.Synchronized(new Hashtable());
			}
		}

		//-----
		private void createElementsTableIfNeeded()
		{
			if (_elements == null)
			{
				_elements = Hashtable.Synchronized(new Hashtable());
			}
		}
	}
	//------------------------------------------------------------------
}
