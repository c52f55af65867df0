// Stand-in for the DOTween package (core and its UI, audio and sprite modules). It is not DOTween:
// a tween moves its value toward the end value over its duration in the player loop, sets the end
// value when done, then runs OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum ScrambleMode
    {
        None
    }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float elapsed;
        internal bool started;
        internal bool paused;
        internal bool done;
        internal Action start;
        internal Action<float> apply;
        internal TweenCallback onComplete;
    }

    public class Tweener : Tween
    {
    }

    internal static class TweenRunner
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Add(UnityEngine.Object target, float duration, Action start, Action<float> apply)
        {
            Tweener tween = new Tweener { target = target, duration = duration, start = start, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToList())
            {
                if (tween.done || tween.paused)
                {
                    continue;
                }
                if (tween.target == null)
                {
                    tween.done = true;
                    continue;
                }
                if (!tween.started)
                {
                    tween.started = true;
                    tween.start?.Invoke();
                }
                tween.elapsed += deltaTime;
                // Progress is linear in this stub, with no easing, whereas DOTween eases tweens
                // with OutQuad unless told otherwise.
                float k = tween.duration <= 0 ? 1 : Math.Min(1, tween.elapsed / tween.duration);
                tween.apply?.Invoke(k);
                if (k >= 1)
                {
                    tween.done = true;
                    try
                    {
                        tween.onComplete?.Invoke();
                    }
                    catch (Exception e)
                    {
                        Engine.Report(e);
                    }
                }
            }
            tweens.RemoveAll(t => t.done);
        }

        internal static float Lerp(float a, float b, float k)
        {
            return a + (b - a) * k;
        }

        internal static Color Lerp(Color a, Color b, float k)
        {
            return new Color(Lerp(a.r, b.r, k), Lerp(a.g, b.g, k), Lerp(a.b, b.b, k), Lerp(a.a, b.a, k));
        }

        internal static Tweener Fade(UnityEngine.Object target, Func<Color> get, Action<Color> set, float endValue, float duration)
        {
            Color from = default(Color);
            return Add(target, duration, () => from = get(), k =>
            {
                Color c = get();
                c.a = Lerp(from.a, endValue, k);
                set(c);
            });
        }

        internal static Tweener ColorTo(UnityEngine.Object target, Func<Color> get, Action<Color> set, Color endValue, float duration)
        {
            Color from = default(Color);
            return Add(target, duration, () => from = get(), k => set(Lerp(from, endValue, k)));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>The punch ends where it started, so only its time passes.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return TweenRunner.Add(target, duration, null, null);
        }

        /// <summary>The shake ends where it started, so only its time passes.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return TweenRunner.Add(target, duration, null, null);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0;
            // snapping is ignored here, unlike DOTween, which rounds the moved value to whole
            // numbers when it is true.
            return TweenRunner.Add(target, duration, () => from = target.localPosition.y, k =>
            {
                Vector3 p = target.localPosition;
                p.y = TweenRunner.Lerp(from, endValue, k);
                target.localPosition = p;
            });
        }

        public static int DOPause(this Component target)
        {
            int count = 0;
            foreach (Tween tween in TweenRunner.tweens.Where(t => t.target == target && !t.paused && !t.done))
            {
                tween.paused = true;
                count++;
            }
            return count;
        }

        public static int DOKill(this Component target)
        {
            int count = 0;
            foreach (Tween tween in TweenRunner.tweens.Where(t => t.target == target && !t.done))
            {
                tween.done = true;
                count++;
            }
            return count;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return TweenRunner.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return TweenRunner.ColorTo(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return TweenRunner.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>Types the text out over the duration and ends with all of it.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // richTextEnabled, scrambleMode and scrambleChars are ignored in this stub, so
            // rich-text tags are typed out character by character, whereas DOTween skips over them
            // when richTextEnabled is true.
            return TweenRunner.Add(target, duration, null, k => target.text = endValue.Substring(0, (int)(endValue.Length * k)));
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            float from = 0;
            // snapping is ignored here, whereas DOTween rounds the slider value to whole numbers
            // when it is true.
            return TweenRunner.Add(target, duration, () => from = target.value, k => target.value = TweenRunner.Lerp(from, endValue, k));
        }
    }

    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            float from = 0;
            return TweenRunner.Add(target, duration, () => from = target.volume, k => target.volume = TweenRunner.Lerp(from, endValue, k));
        }
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return TweenRunner.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }
}
