/*
 * A four-member enum in which Full implicitly takes the value 3, following BatterySaver = 2.
 */
namespace DorriRio.Import
{
	public enum PerformanceState
	{
		NoPreference = 0,
		Idle = 1,
		BatterySaver = 2,
		Full
	}
}
