/*
 * Pairs a role id with a scene id for a level's role placement.
 */
namespace Config
{
    public class LevelConfig_Location : SubConfigBase
    {
		public int roleid;
		public int sceneid;
    }
}
