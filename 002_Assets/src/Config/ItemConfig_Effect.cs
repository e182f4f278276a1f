/*
 * One use effect of an item: a type code and a count.
 */
namespace Config
{
    public class ItemConfig_Effect : SubConfigBase
    {
        public int type;
        public int count;
    }
}
