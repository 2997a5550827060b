// A plain stand-in for DOTween (DG.Tweening), written for this project: tweens that the stand-in
// engine moves each frame along their ease, ending exactly on the end value. It draws nothing.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease {InOutExpo, OutCubic}

    public class Tween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        private readonly float duration;
        private readonly Action<float> apply;
        private float elapsed;
        /// <summary>
        /// Without SetEase the curve stays linear here, while DOTween's default ease is OutQuad.
        /// </summary>
        private Func<float, float> curve = t => t;

        internal Tween(float duration, Action<float> apply)
        {
            this.duration = duration;
            this.apply = apply;
            running.Add(this);
        }

        public Tween SetEase(Ease ease)
        {
            curve = ease == Ease.OutCubic
                ? t => 1f - (1f - t) * (1f - t) * (1f - t)
                : t => t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, 10 - 20 * t)) / 2f;
            return this;
        }

        internal static void Advance(float deltaTime)
        {
            foreach (Tween tween in running.ToArray())
            {
                tween.elapsed += deltaTime;
                bool done = tween.elapsed >= tween.duration - 0.0001f;
                tween.apply(done ? 1f : tween.curve(tween.elapsed / tween.duration));
                if (done)
                {
                    running.Remove(tween);
                }
            }
        }

        internal static float Lerp(float from, float to, float t) => t >= 1f ? to : from + (to - from) * t;
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored here; DOTween rounds the tweened values to whole
        /// numbers when it is true.
        /// </summary>
        public static Tween DOMove(this Transform target, Vector3 end, float duration, bool snapping)
        {
            Vector3 start = target.position;
            return new Tween(duration, t => target.position = new Vector3(Tween.Lerp(start.x, end.x, t), Tween.Lerp(start.y, end.y, t), Tween.Lerp(start.z, end.z, t)));
        }

        public static Tween DOColor(this TMP_Text target, Color end, float duration)
        {
            Color start = target.color;
            return new Tween(duration, t => target.color = new Color(Tween.Lerp(start.r, end.r, t), Tween.Lerp(start.g, end.g, t), Tween.Lerp(start.b, end.b, t), Tween.Lerp(start.a, end.a, t)));
        }
    }
}
