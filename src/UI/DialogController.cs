/*
 * Holds enable, disable and window-opening methods whose bodies are all empty.
 */
using UnityEngine;

namespace UI
{
    public class DialogController : MonoBehaviour
    {
        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        private void OpenSomeWindows()
        {
        }
    }
}
