/*
 * Carries a health value for PlayerHealthSystem's life-change event.
 */
using System;

namespace Game.Player
{
    public class HealthEventArgs: EventArgs
    {
        public int Health { get; }

        public HealthEventArgs(int health)
        {
            Health = health;
        }
    }
}
