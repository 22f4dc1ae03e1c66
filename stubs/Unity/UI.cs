// Stand-in for Unity: uGUI (event system, selectables, button, slider, image), UnityEvent and TextMeshPro text.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    /// <summary>Data passed with a UI event.</summary>
    public class BaseEventData
    {
    }

    /// <summary>Data passed with a pointer event.</summary>
    public class PointerEventData : BaseEventData
    {
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    /// <summary>Keeps the one selected UI object and tells objects when they gain or lose the selection.</summary>
    public static class EventSystem
    {
        private static GameObject _selected;

        /// <summary>The selected object, or null (also when it has been destroyed).</summary>
        public static GameObject currentSelectedGameObject
        {
            get { return _selected == null ? null : _selected; }
        }

        /// <summary>
        /// Makes <paramref name="selected"/> (may be null) the selection: the previous selection's
        /// IDeselectHandler components get OnDeselect, then the new one's ISelectHandler components get
        /// OnSelect. Selecting the current selection again does nothing.
        /// </summary>
        public static void SetSelectedGameObject(GameObject selected)
        {
            GameObject previous = currentSelectedGameObject;
            if (selected == null)
            {
                // A destroyed object counts as no selection.
                selected = null;
            }
            if (ReferenceEquals(previous, selected))
            {
                return;
            }

            BaseEventData eventData = new BaseEventData();
            if (previous != null)
            {
                foreach (IDeselectHandler handler in previous.GetComponents<IDeselectHandler>())
                {
                    handler.OnDeselect(eventData);
                }
            }

            _selected = selected;
            if (selected != null)
            {
                foreach (ISelectHandler handler in selected.GetComponents<ISelectHandler>())
                {
                    handler.OnSelect(eventData);
                }
            }
        }

        /// <summary>Forgets the selection without sending any event.</summary>
        public static void Reset()
        {
            _selected = null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A list of callbacks. Listeners added at run time are not copied by Instantiate.</summary>
    [Serializable]
    public class UnityEvent
    {
        private List<UnityAction> _listeners;

        public void AddListener(UnityAction call)
        {
            if (call == null)
            {
                return;
            }
            if (_listeners == null)
            {
                _listeners = new List<UnityAction>();
            }
            _listeners.Add(call);
        }

        /// <summary>Removes every registration of <paramref name="call"/>.</summary>
        public void RemoveListener(UnityAction call)
        {
            if (_listeners != null)
            {
                _listeners.RemoveAll(listener => listener == call);
            }
        }

        public void RemoveAllListeners()
        {
            if (_listeners != null)
            {
                _listeners.Clear();
            }
        }

        /// <summary>Calls the listeners in the order they were added.</summary>
        public void Invoke()
        {
            if (_listeners == null)
            {
                return;
            }
            foreach (UnityAction listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>A UI element that can be selected.</summary>
    public class Selectable : MonoBehaviour
    {
        /// <summary>Makes this object the event system's selection.</summary>
        public void Select()
        {
            EventSystem.SetSelectedGameObject(gameObject);
        }
    }

    /// <summary>A button; the host invokes onClick to press it.</summary>
    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    /// <summary>A slider whose value is always within minValue..maxValue.</summary>
    public class Slider : Selectable
    {
        [SerializeField] private float _minValue = 0f;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private float _value = 0f;

        public float minValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                _value = Clamp(_value);
            }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                _value = Clamp(_value);
            }
        }

        public float value
        {
            get { return _value; }
            set { _value = Clamp(value); }
        }

        private float Clamp(float v)
        {
            if (v > _maxValue)
            {
                v = _maxValue;
            }
            if (v < _minValue)
            {
                v = _minValue;
            }
            return v;
        }
    }

    /// <summary>A UI image; its sprite, fill and colour are kept.</summary>
    public class Image : MonoBehaviour
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private float _fillAmount = 1f;
        [SerializeField] private Color _color = Color.white;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        /// <summary>Shown instead of sprite while set; not copied by Instantiate.</summary>
        public Sprite overrideSprite { get; set; }

        /// <summary>Always within 0..1.</summary>
        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}

namespace TMPro
{
    /// <summary>A UI text; its text, colour and font size are kept.</summary>
    public class TextMeshProUGUI : MonoBehaviour
    {
        [SerializeField] private string _text = "";
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private float _fontSize = 36f;

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public float fontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }
    }
}
