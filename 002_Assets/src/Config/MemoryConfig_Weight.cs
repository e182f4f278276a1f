/*
 * A pool weight entry that pairs a type code with its weight.
 */
namespace Config
{
	public class MemoryConfig_Weight : SubConfigBase
	{
		public int type;
		public int weight;
	}
}
