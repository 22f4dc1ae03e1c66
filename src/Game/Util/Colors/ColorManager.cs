/*
 * Serves the game's colours from Inspector fields: one offensive and one defensive colour, plus
 * two indexed lists. The first instance becomes the shared one and later copies destroy their
 * GameObject. The indexed getters throw ArgumentOutOfRangeException for an index outside their
 * list, for example index 2 of a two-colour list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Util.Colors
{
    /// <summary> This Singleton class holds the colours of the game. </summary>
    public class ColorManager : MonoBehaviour
    {
        public static ColorManager inst;

        [SerializeField] private Color offensiveColor = Color.red;
        [SerializeField] private Color defensiveColor = Color.blue;
        [SerializeField] private List<Color> specialColors = new List<Color>();
        [SerializeField] private List<Color> complementaryColors = new List<Color>();

        private void Awake()
        {
            if (inst == null)
            {
                inst = this;
            }
            else if (inst != this)
            {
                Destroy(gameObject);
            }
        }

        public Color GetOffensiveColor()
        {
            return offensiveColor;
        }

        public Color GetDefensiveColor()
        {
            return defensiveColor;
        }

        public Color GetSpecialColor(int index)
        {
            return specialColors[index];
        }

        public Color GetComplementaryColor(int index)
        {
            return complementaryColors[index];
        }
    }
}
