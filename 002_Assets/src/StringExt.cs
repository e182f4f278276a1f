/*
 * String helpers that prefix a tab, format signed integers, and wrap text in rich-text color,
 * size, italic or bold tags.
 */
using UnityEngine;

public static class StringExt 
{
    public static string Indent(this string str)
    {
        return "\t" + str;
    }

    public static string ToSignedString(this int num)
    {
        // Only positive numbers get a plus sign: 5 gives +5, 0 gives 0, and -3 gives -3.
        return num > 0 ? $"+{num}" : num.ToString();
    }

    public static string RichColor(this string str, string colorString)
    {
        return $"<color=\"{colorString}\">{str}</color>";
    }
    
    public static string RichSize(this string str, float size)
    {
        return $"<size={size}>{str}</size>";
    }

    public static string RichItalic(this string str)
    {
        return $"<i>{str}</i>";
    }
    
    public static string RichBold(this string str)
    {
        return $"<b>{str}</b>";
    }
}
