/*
 * Experience plus skill, charm, humor and creative values for one role.
 */
namespace Config
{
	public class PersonalExpConfig_NPC : SubConfigBase
	{
		public int exp;
		public int skill;
		public int charm;
		public int humor;
		public int creative;
	}
}
