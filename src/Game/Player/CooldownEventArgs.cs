/*
 * Carries the elapsed and total time of an action cooldown, which PlayerController raises each
 * frame while the action recharges.
 */
using System;

namespace Game.Player
{
    public class CooldownEventArgs : EventArgs
    {
        public float Cooldown { get; }

        public float Current { get; }

        public CooldownEventArgs(float current, float cooldown)
        {
            Current = current;
            Cooldown = cooldown;
        }
    }
}
