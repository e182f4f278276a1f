/*
 * Two integer favorite values carried by a level record.
 */
namespace Config
{
	public class LevelConfig_Favorite : SubConfigBase
	{
		public int favoriteA;
		public int favoriteB;
	}
}
