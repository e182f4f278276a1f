using System.Collections.Generic;
using UnityEngine;

namespace DalveTec.UI
{
    /// <summary>
    /// 章节地图上各场景点的位置（ChapterConfig.position 指向的资源），按 SceneConfig.location 取
    /// </summary>
    public class ChapterWaypointData : ScriptableObject
    {
        public List<Vector2> points = new List<Vector2>();
    }
}
