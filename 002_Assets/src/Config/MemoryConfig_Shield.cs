/*
 * A shield entry that pairs a grade with a type code.
 */
namespace Config
{
	public class MemoryConfig_Shield : SubConfigBase
	{
		public int grade;
		public int type;
	}
}
