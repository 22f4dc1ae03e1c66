/*
 * Every time the object is enabled, selects its Selectable one frame later, giving it UI focus.
 */
using System.Collections;
using UnityEngine;

namespace UI
{
    public class SelectUIOnEnable : MonoBehaviour
    {
        private void OnEnable()
        {
            StartCoroutine(SelectWaiter());
        }
        
        private IEnumerator SelectWaiter()
        {
            yield return null;
            
            GetComponent<UnityEngine.UI.Selectable>().Select();
        }
        
    }
}
