/*
 * Two integer components, used as a guide record's location field.
 */
namespace Config
{
	public class GuideConfig_location : SubConfigBase
	{
		public int x;
		public int y;
	}
}
