/*
 * Three integer components, used as a guide record's coordinate field.
 */
namespace Config
{
	public class GuideConfig_coordinate : SubConfigBase
	{
		public int x;
		public int y;
		public int z;
	}
}
