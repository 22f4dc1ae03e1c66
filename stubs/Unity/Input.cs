// Stand-in for Unity: the Input System's actions and bindings, driven by the host instead of devices.
using System;

namespace UnityEngine.InputSystem
{
    /// <summary>An input action; the host plays the device through Perform and Cancel.</summary>
    public class InputAction
    {
        public InputAction(string name = null)
        {
            this.name = name;
        }

        public string name { get; private set; }

        public bool enabled { get; private set; }

        public event Action<CallbackContext> performed;

        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }

        /// <summary>Raises performed with <paramref name="value"/>, only while the action is enabled.</summary>
        public void Perform(object value = null)
        {
            if (!enabled)
            {
                return;
            }
            Action<CallbackContext> handlers = performed;
            if (handlers != null)
            {
                handlers(new CallbackContext(value));
            }
        }

        /// <summary>Raises canceled with <paramref name="value"/>, only while the action is enabled.</summary>
        public void Cancel(object value = null)
        {
            if (!enabled)
            {
                return;
            }
            Action<CallbackContext> handlers = canceled;
            if (handlers != null)
            {
                handlers(new CallbackContext(value));
            }
        }

        /// <summary>What a callback is told: the value the action carries.</summary>
        public struct CallbackContext
        {
            private readonly object _value;

            public CallbackContext(object value)
            {
                _value = value;
            }

            /// <summary>The carried value as T, or default(T) when there is none or it is not a T.</summary>
            public T ReadValue<T>()
            {
                return _value is T typed ? typed : default(T);
            }
        }
    }

    /// <summary>A binding; only its control-scheme groups are kept.</summary>
    public struct InputBinding
    {
        public string groups { get; set; }

        /// <summary>A binding that matches the controls of <paramref name="group"/>.</summary>
        public static InputBinding MaskByGroup(string group)
        {
            return new InputBinding { groups = group };
        }
    }
}
