// Stand-in for the Unity engine's UI, Events, EventSystems and SceneManagement parts (not the
// real engine): buttons, toggles in groups, images, events with listener lists, pointer-down
// triggers and scene loading at the end of the frame.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
        internal UnityEvent Copy() => new UnityEvent { listeners = listeners.ToList() };
    }

    public class UnityEvent<T>
    {
        List<UnityAction<T>> listeners = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T arg) { foreach (var l in listeners.ToList()) l(arg); }
        internal UnityEvent<T> Copy() => new UnityEvent<T> { listeners = listeners.ToList() };
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Component
    {
        public bool interactable = true;
        internal virtual void Press() { }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
        /// <summary>
        /// This invokes onClick even when interactable is false, while Unity's Button ignores
        /// presses while it is not interactable.
        /// </summary>
        internal override void Press() => onClick.Invoke();

        internal override Component Copy()
        {
            var b = (Button)base.Copy();
            b.onClick = onClick.Copy();
            return b;
        }
    }

    /// <summary>A new value fires onValueChanged; in a group, turning one on turns the others off first.</summary>
    public class Toggle : Selectable
    {
        bool on;
        ToggleGroup toggleGroup;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public ToggleGroup group
        {
            get => toggleGroup;
            set
            {
                toggleGroup?.toggles.Remove(this);
                toggleGroup = value;
                value?.toggles.Add(this);
            }
        }

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                if (value && toggleGroup != null)
                    foreach (var other in toggleGroup.toggles.Where(t => t != this && t.on).ToList()) other.isOn = false;
                on = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// This flips the value even when not interactable, and it can switch off the only toggle
        /// that is on in a group. Unity refuses both, the second unless the group allows switching
        /// off.
        /// </summary>
        internal override void Press() => isOn = !isOn;

        internal override Component Copy()
        {
            var t = (Toggle)base.Copy();
            t.onValueChanged = onValueChanged.Copy();
            t.toggleGroup = null;
            t.group = toggleGroup;
            return t;
        }
    }

    public class ToggleGroup : Component
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public class Image : Component
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public enum EventTriggerType { PointerDown }

    public class EventTrigger : MonoBehaviour
    {
        public List<Entry> triggers = new List<Entry>();

        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
