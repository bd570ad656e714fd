/*
 * An ordered collection of TrackedInfo records with a cursor-style reader. Its synchronized
 * ArrayList is created on the first addElement; until then hasMoreElements returns false and
 * nextElement throws ArgumentOutOfRangeException. Reading goes hasMoreElements, then nextElement.
 * The first call advances the cursor, and the second returns the current record without advancing,
 * so resetIterator is needed to read the records again.
 */
using System;
using System.Collections;
using EapNetworkLib;

namespace MPSBilling
{
	//-------------------------------------------------------------------------
	public class Pile
	{
		protected internal ArrayList _infoTable;
		protected internal IEnumerator _enum;

		//-----
		public Pile()
		{
		}

		//-----
		public virtual void  addElement(TrackedInfo info)
		{
			createInfoTableIfNeeded();
			_infoTable.Add(info);
		}

		//-----
		public virtual void  resetIterator()
		{
			if (_infoTable == null)
			{
				_enum = null;
				return ;
			}

			_enum = _infoTable.GetEnumerator();
		}

		//-----
		public virtual bool hasMoreElements()
		{
			if (_infoTable == null)
			{
				return false;
			}
			if (_enum == null)
			{
				resetIterator();
			}
			return _enum.MoveNext();
		}

		//-----
		public virtual TrackedInfo nextElement()
		{
			if (_infoTable == null)
			{
				throw new System.ArgumentOutOfRangeException();
			}
			if (_enum == null)
			{
				resetIterator();
			}
			return (TrackedInfo) _enum.Current;
		}

		//-----
		private void  createInfoTableIfNeeded()
		{
			if (_infoTable == null)
			{
				_infoTable = ArrayList.Synchronized(new ArrayList(10));
			}
		}
	}
	//------------------------------------------------------------------
}
