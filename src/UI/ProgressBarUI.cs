/*
 * Each frame copies LevelManager.inst.GetProgression() into the Slider on this object, which
 * clamps it to the slider's range.
 */
using Levels;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ProgressBarUI : MonoBehaviour
    {
        private Slider _slider;

        private void Awake()
        {
            _slider = GetComponent<Slider>();
        }

        // Update is called once per frame
        void Update()
        {
            _slider.value = LevelManager.inst.GetProgression();
        }
    }
}
