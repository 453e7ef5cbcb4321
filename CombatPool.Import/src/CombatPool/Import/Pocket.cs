/*
 * Pocket entity that holds only a marker location and a fixed class name.
 */
using DorriRio.Import;

namespace CombatPool.Import
{
	public class Pocket : Entity
	{
		public Marker Location;

		public override string ClassName
		{
			get
			{
				return "CombatPool.Pocket";
			}
		}
	}
}
