/*
 * Orders D2ExternalType objects by their name fields, using culture-sensitive string comparison,
 * so lists of external types can be sorted by name.
 */
using System;
using System.Collections.Generic;

namespace D2_Conversion
{
	public class D2ExternalTypeNameComparer : IComparer<D2ExternalType>
	{
		#region IComparer<D2ExternalType> Member

		public int Compare(D2ExternalType x, D2ExternalType y)
		{
			return x.name.CompareTo(y.name);
		}
		#endregion
	}
}
