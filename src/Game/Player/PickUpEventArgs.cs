/*
 * Carries the pick-up type now held, which is PickUp.None when the slot is empty.
 */
using System;

namespace Game.Player
{
    public class PickUpEventArgs : EventArgs
    {
        public PickUp PickUp { get; }

        public PickUpEventArgs(PickUp pickUp)
        {
            PickUp = pickUp;
        }
    }
}
