/*
 * Holds a named parameter and its string value, sent with NPC show events as body, face or mouth
 * action data.
 */
using HutongGames.PlayMaker;

namespace DalveTec.Story.Actions
{
    public class ActionData
    {
        [Title("参数名称")]
        public string name;
        [Title("参数值")]
        public string arg;
    }
}
