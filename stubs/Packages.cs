// Stand-ins for Unity's packages (Tilemaps, Input System, TextMeshPro, Cinemachine, DOTween), which
// can't be had here: only what src/ and the start call.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object { }
    public class Tile : TileBase { }
    public class Grid : Component { }
    public class TilemapRenderer : Behaviour
    {
        public int sortingOrder;
    }

    public class Tilemap : Component
    {
        readonly Dictionary<Vector3Int, TileBase> cells = new();

        public TileBase GetTile(Vector3Int position) => cells.GetValueOrDefault(position);

        public void SetTile(Vector3Int position, TileBase tile) => cells[position] = tile;

        public Vector3Int origin => new(cells.Keys.Min(p => p.x), cells.Keys.Min(p => p.y), 0);
        public Vector3Int size => new(cells.Keys.Max(p => p.x) - origin.x + 1, cells.Keys.Max(p => p.y) - origin.y + 1, 1);
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        static readonly HashSet<InputAction> enabled = new();
        readonly string name;

        public event Action<CallbackContext> started, performed, canceled;

        public InputAction(string name) => this.name = name;

        public void Enable() => enabled.Add(this);
        public void Disable() => enabled.Remove(this);

        // The device's part; each gives whether an enabled action of that name took it.
        public static bool Press(string name, object value = null) => Enabled(name, a =>
        {
            a.started?.Invoke(new(value));
            a.performed?.Invoke(new(value));
        });

        public static bool Release(string name) => Enabled(name, a => a.canceled?.Invoke(new(null)));

        static bool Enabled(string name, Action<InputAction> act)
        {
            var actions = enabled.Where(a => a.name == name).ToList();
            actions.ForEach(act);
            return actions.Count > 0;
        }

        public readonly record struct CallbackContext(object value)
        {
            public T ReadValue<T>() => value is T t ? t : default;
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text;
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;

        /// <summary>
        /// ForceCameraPosition ignores the rotation in this stub, while Cinemachine applies it too.
        /// </summary>
        public void ForceCameraPosition(Vector3 pos, Quaternion rot) => transform.position = pos;

        void Update()
        {
            transform.position = Follow.position;
            Camera.main.transform.position = transform.position;
        }
    }
}

namespace DG.Tweening
{
    public enum Ease { Unset, OutQuart }

    public class Tween
    {
        internal float duration, elapsed;
        internal Action<float> apply;
        internal Ease ease;
        internal bool active = true;
        public Action onComplete;

        /// <summary>
        /// SetEase returns nothing here, while DOTween returns the tween so calls chain.
        /// </summary>
        public void SetEase(Ease ease) => this.ease = ease;
    }

    public static class ShortcutExtensions
    {
        public static bool IsActive(this Tween t) => t != null && t.active;

        /// <summary>
        /// The Rigidbody2D tween moves the transform directly here, where DOTween moves the body
        /// through MovePosition.
        /// </summary>
        public static Tween DOMove(this Rigidbody2D rb, Vector2 to, float duration) => rb.transform.DOMove(to, duration);
        public static Tween DOMove(this Transform tr, Vector3 to, float duration) => To(tr.position, to, duration, v => tr.position = v);
        public static Tween DOScaleX(this Transform tr, float to, float duration) =>
            To(new(tr.localScale.x, 0, 0), new(to, 0, 0), duration, v => tr.localScale.x = v.x);
        public static Tween DOFade(this CanvasGroup group, float to, float duration) =>
            To(new(group.alpha, 0, 0), new(to, 0, 0), duration, v => group.alpha = v.x);

        static Tween To(Vector3 from, Vector3 to, float duration, Action<Vector3> set) =>
            TweenManager.Add(duration, t => set(from + (to - from) * t));
    }
}

namespace DG.Tweening.Core
{
    public static class TweenManager
    {
        internal static readonly List<Tween> tweens = new();

        internal static Tween Add(float duration, Action<float> apply)
        {
            var t = new Tween { duration = duration, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static void Update(float deltaTime)
        {
            foreach (var t in tweens.ToList())
            {
                t.elapsed += deltaTime;
                float p = t.elapsed + 1e-4f >= t.duration ? 1 : t.elapsed / t.duration;
                t.apply(t.ease == Ease.OutQuart ? 1 - MathF.Pow(1 - p, 4) : p);
                if (p < 1) continue;
                t.active = false;
                tweens.Remove(t);
                t.onComplete?.Invoke();
            }
        }
    }
}
