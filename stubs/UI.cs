// Stand-ins for Unity's UI, events and video, TextMesh Pro, DOTween and the Mixed Reality WebView, which are not
// rebuilt: only what src/ and example/ call. Describe() is what `show` prints.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent : UnityEvent<bool>
    {
        public void AddListener(Action call) => AddListener(_ => call());
        public void Invoke() => Invoke(true);
    }

    public class UnityEvent<T>
    {
        private readonly List<Action<T>> _calls = new List<Action<T>>();
        public void AddListener(Action<T> call) => _calls.Add(call);
        public void Invoke(T value) => _calls.ToList().ForEach(call => Player.Safely(() => call(value)));
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
        public bool fillCenter = true;
        internal override string Describe() => $"[image {(sprite == null ? "none" : $"{sprite.texture.width}x{sprite.texture.height}")} {color}]";
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
        /// <summary>
        /// Here image is the first Image on the button's own object. In Unity it is the button's
        /// target graphic, which may sit on another object or be unset.
        /// </summary>
        public Image image => gameObject.GetComponent<Image>();
    }

    public class Toggle : Component
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        private bool _isOn;

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        internal override string Describe() => isOn ? "[x]" : "[ ]";
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Component
    {
        public string url;
        internal override string Describe() => $"[video {url}]";
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text;
        public void SetText(string value) => text = value;
        internal override string Describe() => $"\"{text}\"";
    }
}

namespace DG.Tweening
{
    public enum Ease { OutBack, InBack }

    // No renderer here: a tween completes at once.
    public class Tween
    {
        /// <summary>
        /// The ease is ignored here; DOTween uses it to shape the tween over its duration.
        /// </summary>
        public Tween SetEase(Ease ease) => this;

        public Tween OnComplete(Action action)
        {
            action();
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            target.localScale = endValue;
            return new Tween();
        }
    }
}

namespace Microsoft.MixedReality.WebView
{
    // Only records and prints the address it loads and the size it is given.
    public class WebView : Component
    {
        public string Url;
        public int Width, Height;

        public void Load(string url) => Console.WriteLine("WebView loads " + (Url = url));

        public void Resize(int width, int height) => Console.WriteLine($"WebView sized {Width = width}x{Height = height}");

    }
}
