using UnityGameFramework.Runtime;

namespace DalveTec.Social
{
    /// <summary>
    /// 社交（手机）模块
    /// </summary>
    public class SocialComponent : GameFrameworkComponent
    {
        public void Init()
        {
        }

        public void Clean()
        {
        }
    }
}
