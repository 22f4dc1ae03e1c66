using System;
using Levels;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Superclass for all entities that live in the world and are either in the Chaos or the Order state.<br></br>
    /// The state is kept in step with the StateManager, which swaps it when the transition reaches the entity.
    /// </summary>
    public class GameEntity : MonoBehaviour
    {
        public enum State
        {
            Chaos,
            Order
        }

        /// <summary> The entity's current state. </summary>
        public State state;

        /// <summary> If set, the entity is in Order where the world is in Chaos and vice versa. </summary>
        public bool invertedState;

        public event EventHandler StateChanged;

        protected virtual void Start()
        {
            StateManager.inst.UpdateState(this);
        }

        protected virtual void FixedUpdate()
        {
            StateManager.inst.UpdateState(this);
        }

        /// <summary> Swaps the entity to the other state and notifies the listeners. </summary>
        public void SwapState()
        {
            state = state == State.Chaos ? State.Order : State.Chaos;

            StateChanged?.Invoke(this, new StateEventArgs(state));
        }
    }
}
