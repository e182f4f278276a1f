/*
 * An open place: star, keyword, type, value and an x, y position.
 */
namespace Config
{
	public class PersonalFileConfig_Place : SubConfigBase
	{
		public int star;
		public int keyword;
		public int type;
		public int value;
		public int x;
		public int y;
	}
}
