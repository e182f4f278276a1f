/*
 * Unlock condition of a personal file: a type code and two parameters.
 */
namespace Config
{
	public class PersonalFileConfig_Condition : SubConfigBase
	{
		public int type;
		public string param1;
		public int param2;
	}
}
