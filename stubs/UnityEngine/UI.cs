// Stands in for the Unity engine: UI widgets hold their values; the host reads and clicks them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Slider : MonoBehaviour
    {
        public class SliderEvent
        {
            private readonly List<Action<float>> listeners = new List<Action<float>>();

            public void AddListener(Action<float> listener) => listeners.Add(listener);

            internal void Raise(float value)
            {
                foreach (var listener in listeners.ToArray()) listener(value);
            }
        }

        /// <summary>
        /// Setting minValue doesn't clamp the value again in this stub, unlike Unity, whose
        /// minValue setter does.
        /// </summary>
        public float minValue;
        private float max = 1f;
        private float current;
        public bool interactable = true;
        [NonSerialized]
        public SliderEvent onValueChanged = new SliderEvent();

        public float maxValue
        {
            get => max;
            set
            {
                max = value;
                this.value = current;
            }
        }

        /// <summary>Clamped to the range; a change is reported to the listeners.</summary>
        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, minValue, max);
                if (v == current) return;
                current = v;
                onValueChanged.Raise(v);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        /// <summary>The device stand-in taps UI by name, so the pointer is never over UI for the world.</summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;

        /// <summary>
        /// Current is never cleared here, so a disabled event system stays current, unlike Unity,
        /// which drops it on disable.
        /// </summary>
        private void OnEnable() => current = this;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
