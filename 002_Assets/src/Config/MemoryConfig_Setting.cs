/*
 * A role setting with type, weight and unlock values.
 */
namespace Config
{
	public class MemoryConfig_Setting : SubConfigBase
	{
		public int type;
		public int weight;
		public int unlock;
	}
}
