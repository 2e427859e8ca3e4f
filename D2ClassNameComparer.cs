/*
 * Orders D2Class objects by their name fields, using culture-sensitive string comparison, so lists
 * of classes can be sorted by name.
 */
using System;
using System.Collections.Generic;

namespace D2_Conversion
{
	public class D2ClassNameComparer : IComparer<D2Class>
	{
		#region IComparer<D2Class> Member

		public int Compare(D2Class x, D2Class y)
		{
			return x.name.CompareTo(y.name);
		}
		#endregion
	}
}
