// Stand-in for PlayMaker (HutongGames.PlayMaker): the attributes the game's actions carry, and VariableType.
// No TooltipAttribute here: the actions use UnityEngine's.
using System;

namespace HutongGames.PlayMaker
{
    public enum VariableType
    {
        Int = 1,
        String = 4
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category)
        {
        }
    }

    public sealed class TitleAttribute : Attribute
    {
        public TitleAttribute(string text)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HasFloatSliderAttribute : Attribute
    {
        public HasFloatSliderAttribute(float minValue, float maxValue)
        {
        }
    }

    // The element type tells the template loader what to convert an FsmArray's JSON values to.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ArrayEditorAttribute : Attribute
    {
        internal readonly VariableType m_VariableType;

        /// <summary>
        /// Keeps only the element type, unlike PlayMaker's attribute, which also keeps the sizes
        /// and element name.
        /// </summary>
        public ArrayEditorAttribute(VariableType variableType, string elementName = "", int fixedSize = 0, int minSize = 0, int maxSize = 65536)
        {
            m_VariableType = variableType;
        }
    }
}
