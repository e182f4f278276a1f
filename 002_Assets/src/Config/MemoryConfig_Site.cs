/*
 * An initial site entry holding a site id and a status value.
 */
namespace Config
{
	public class MemoryConfig_Site : SubConfigBase
	{
		public int id;
		public int status;
	}
}
