/*
 * Highlights a selectable UI element's TextMeshPro label. Selection sets the active color at size
 * 25, while deselection or disabling restores the inactive color at size 20. Pointer hover selects
 * the element, so mouse and keyboard or gamepad focus look the same.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    // Change the color of text of an object with a Button component

    public class ButtonTextColorChangeScript : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler
    {
        private TextMeshProUGUI _text;

        private Selectable _selectable;

        [SerializeField] private bool selectOnEnable;
    
        [SerializeField] private Color activeColor;
        [SerializeField] private Color inactiveColor;
    
        void Awake()
        {
            // Expects a TextMeshPro child and a Selectable on this object; the handlers use both
            // without checks.
            _text = gameObject.GetComponentInChildren<TextMeshProUGUI>();
            _selectable = GetComponent<Selectable>();
        }

        public void OnSelect(BaseEventData eventData)
        {
            _text.color = activeColor;
            _text.fontSize = 25;
        }
    
        public void OnDeselect(BaseEventData eventData)
        {
            _text.color = inactiveColor;
            _text.fontSize = 20;
        }

        private void OnDisable()
        {
            _text.color = inactiveColor;
            _text.fontSize = 20;
        }

        private void OnEnable()
        {
            // When selectOnEnable is set, selection waits one frame through SelectWaiter.
            if(selectOnEnable) StartCoroutine(SelectWaiter());
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _selectable.Select();
        }

        private IEnumerator SelectWaiter()
        {
            yield return null;
            _selectable.Select();
        }
    }
}
