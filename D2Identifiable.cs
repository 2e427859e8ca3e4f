/*
 * Inherits D2Component unchanged, so construction still runs the base constructor's empty-list
 * setup.
 */
namespace D2_Conversion
{
	public class D2Identifiable:D2Component
	{
		public D2Identifiable()
		{
		}
	}
}
