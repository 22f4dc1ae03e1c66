using System;

namespace Game
{
    /// <summary> Used for the StateChanged event of a GameEntity, carries the entity's new state. </summary>
    public class StateEventArgs : EventArgs
    {
        public GameEntity.State state;

        public StateEventArgs(GameEntity.State state)
        {
            this.state = state;
        }
    }
}
