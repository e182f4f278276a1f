/*
 * Text of a guide highlight node, with an integer next field.
 */
namespace Config
{
	public class GuideConfig_Text : SubConfigBase
	{
		public string text;
		public int next;
	}
}
