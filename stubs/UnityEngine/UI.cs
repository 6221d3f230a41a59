// Plain stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): components that keep
// their state; the host presses a button with onClick.Invoke().
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg) { foreach (var l in listeners.ToArray()) l(arg); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public RectTransform rectTransform => GetComponent<RectTransform>() ?? gameObject.AddComponent<RectTransform>();
    }

    public class Text : Graphic { public string text = ""; }
    public class Image : Graphic { public Sprite sprite; }
    public class Outline : MonoBehaviour { }
    public class LayoutElement : MonoBehaviour { public float minHeight; }

    public class Selectable : MonoBehaviour { public bool interactable = true; }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        public bool isOn { get => on; set { if (on != value) { on = value; onValueChanged.Invoke(value); } } }
    }

    public class Dropdown : Selectable
    {
        public class OptionData { public string text; }
        public class DropdownEvent : UnityEvent<int> { }
        public List<OptionData> options = new List<OptionData>();
        /// <summary>
        /// Never written when value changes, whereas Unity's Dropdown shows the chosen option's
        /// text here.
        /// </summary>
        public Text captionText;
        public DropdownEvent onValueChanged = new DropdownEvent();
        int selected;
        /// <summary>Kept within the options; a change is reported with the value kept.</summary>
        public int value { get => selected; set { if (selected != value && options.Count > 0) { selected = System.Math.Clamp(value, 0, options.Count - 1); onValueChanged.Invoke(selected); } } }
    }
}

namespace UnityEngine
{
    public class RectTransform : Component
    {
        /// <summary>
        /// A fixed size here, whereas Unity computes the rect from anchors and the parent.
        /// </summary>
        public Rect rect = new Rect(0, 0, 100, 100);
    }

    public class Sprite : Object
    {
        /// <summary>
        /// All arguments are ignored and the sprite holds no texture, unlike Unity, whose sprite
        /// keeps the texture, rect and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite();
    }
}

// Namespaces the scripts import without using a member of them.
namespace UnityEngine.SceneManagement { internal static class Placeholder { } }
namespace UnityEngine.SocialPlatforms { internal static class Placeholder { } }
namespace UnityEngine.Assertions { internal static class Placeholder { } }
namespace UnityEngine.Rendering { internal static class Placeholder { } }
namespace UnityEngine.Experimental.Rendering { internal static class Placeholder { } }
