 /*
  * Declares a class with only an empty constructor, so it holds no state.
  */
 using DorriRio.Import;
using CombatPool.Import;

namespace CombatPoolImport
{
	public class ArenaList
	{

		public ArenaList()
		{
			
		}
		
	}
	
}
