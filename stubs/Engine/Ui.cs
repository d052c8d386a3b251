// Stand-in for Unity's engine (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): UI components, events, raycasts, Camera, Sprite. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new();

        public void RemoveAllListeners() => calls.Clear();

        // Instantiate's copy: listeners bound to a copied object are bound to its copy.
        internal UnityEventBase CloneWith(Func<object, object> remap)
        {
            var e = (UnityEventBase)MemberwiseClone();
            // Listeners added with AddListener are copied and remapped here, unlike Unity, where
            // only listeners set in the Inspector are serialized and so carried into a clone.
            e.calls = calls.Select(d => d.Target is Object && remap(d.Target) is var t && !ReferenceEquals(t, d.Target)
                ? Delegate.CreateDelegate(d.GetType(), t, d.Method) : d).ToList();
            return e;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        internal virtual void Click() { }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new();

        internal override void Click()
        {
            if (!interactable || !isActiveAndEnabled) return;
            try { onClick.Invoke(); } catch (Exception e) { Host.Fail(e); }
        }
    }

    public class Slider : Selectable
    {
        float min, max = 1, current;

        // As in Unity, the stored value is the clamped one, and a new range re-clamps it.
        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value { get => current; set => current = Mathf.Clamp(value, min, max); }
    }

    public class Toggle : Selectable
    {
        bool on;
        ToggleGroup inGroup;
        public UnityEvent<bool> onValueChanged = new();

        public ToggleGroup group
        {
            get => inGroup;
            set
            {
                inGroup?.toggles.Remove(this);
                inGroup = value;
                if (inGroup is null) return;
                inGroup.toggles.Add(this);
                if (on) inGroup.TurnOffOthers(this);
            }
        }

        // In a group: turning one on turns the others off; without allowSwitchOff the last one on stays on.
        public bool isOn
        {
            get => on;
            set
            {
                if (!value && inGroup is not null && !inGroup.allowSwitchOff && !inGroup.toggles.Any(t => t != this && t.on)) value = true;
                if (on == value) return;
                on = value;
                if (on) inGroup?.TurnOffOthers(this);
                onValueChanged.Invoke(on);
            }
        }

        internal override void Click()
        {
            if (!interactable || !isActiveAndEnabled) return;
            try { isOn = !isOn; } catch (Exception e) { Host.Fail(e); }
        }

        internal override void AfterClone() => inGroup?.toggles.Add(this);
    }

    public class ToggleGroup : Behaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] internal List<Toggle> toggles = new();

        internal void TurnOffOthers(Toggle keep)
        {
            foreach (var t in toggles.ToArray())
                if (!ReferenceEquals(t, keep) && t.isOn) t.isOn = false;
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class GridLayoutGroup : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        /// <summary>
        /// Always one instance here, whereas Unity's current is null when no EventSystem is active
        /// in the scene.
        /// </summary>
        public static EventSystem current { get; } = new();

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var g in Host.Raycast(eventData.position)) raycastResults.Add(new RaycastResult { gameObject = g });
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}

namespace UnityEngine
{
    // Camera.main is a plain Camera, not a scene object.
    public class Camera : Behaviour
    {
        static Camera mainCamera;
        /// <summary>
        /// Unity returns null when no enabled camera is tagged MainCamera, whereas this stub makes
        /// one on first use.
        /// </summary>
        public static Camera main => mainCamera ??= new Camera();
    }

    public static class RectTransformUtility
    {
        // Screen coordinates are world coordinates: local = screen - rect.position.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The cam argument is ignored and the result is always true, whereas Unity returns
            // false when the point cannot be projected onto the rectangle's plane.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }

    public class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) => this.name = name;
    }
}
