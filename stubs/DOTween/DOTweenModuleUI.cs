// Stand-in for DOTween's DOTweenModuleUI (DG.Tweening): the UGUI shortcuts the game calls.
using System.Text;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            return FadeGraphic(target, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration)
        {
            return FadeGraphic(target, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(target, duration,
                () => target.alpha, v => target.alpha = v, (s, t) => TweenMath.Lerp(s, endValue, t));
        }

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
        {
            float end = endValue < 0f ? 0f : endValue > 1f ? 1f : endValue;
            return new TweenerCore<float, float, FloatOptions>(target, duration,
                () => target.fillAmount, v => target.fillAmount = v, (s, t) => TweenMath.Lerp(s, end, t));
        }

        /// <summary>
        /// snapping is ignored in this stub, unlike DOTween, which rounds the tweened values to
        /// whole numbers when it is true.
        /// </summary>
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(target, duration,
                () => target.anchoredPosition, v => target.anchoredPosition = v, (s, t) => TweenMath.Lerp(s, endValue, t));
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<float, float, FloatOptions>(target, duration,
                () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, (s, t) => TweenMath.Lerp(s, endValue, t));
        }

        // Types endValue over the duration; the characters not yet typed show the rest of the old text,
        // or random characters with a scramble mode. Rich-text tags are not treated apart.
        public static TweenerCore<string, string, StringOptions> DOText(this Text target, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            string end = endValue ?? string.Empty;
            // This stub gives a default set only to Numerals. With no scrambleChars, Uppercase,
            // Lowercase and All show the rest of the old text. DOTween instead scrambles them with
            // its built-in character sets.
            string chars = scrambleChars ?? (scrambleMode == ScrambleMode.Numerals ? "0123456789" : null);
            return new TweenerCore<string, string, StringOptions>(target, duration,
                () => target.text ?? string.Empty, v => target.text = v,
                (s, t) =>
                {
                    int typed = t >= 1f ? end.Length : (int)(end.Length * t);
                    StringBuilder sb = new StringBuilder(end, 0, typed, end.Length);
                    if (scrambleMode != ScrambleMode.None && !string.IsNullOrEmpty(chars))
                    {
                        for (int i = typed; i < end.Length; i++)
                        {
                            sb.Append(chars[TweenMath.Random.Next(chars.Length)]);
                        }
                    }
                    else if (s.Length > typed)
                    {
                        sb.Append(s, typed, s.Length - typed);
                    }
                    return sb.ToString();
                });
        }

        // Tweens alpha only: the other channels stay as they are at each frame.
        private static TweenerCore<Color, Color, ColorOptions> FadeGraphic(Graphic target, float endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(target, duration, () => target.color,
                c =>
                {
                    Color current = target.color;
                    current.a = c.a;
                    target.color = current;
                },
                (s, t) =>
                {
                    Color c = s;
                    c.a = TweenMath.Lerp(s.a, endValue, t);
                    return c;
                });
        }
    }
}
