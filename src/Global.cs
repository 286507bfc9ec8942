/*
 * Holds the software name that Feed sets as each feed's generator.
 */
namespace IntraWeb.IWP
{
	public static class Global
	{
		public static readonly string Software;

		static Global ()
		{
			Software = "IntraWeb Studio 3.0";
		}
	}
}
