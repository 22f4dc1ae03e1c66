/*
 * Keeps the player HUD in step with PlayerEntity.inst: the health slider, the pick-up icon and two
 * radial cooldown fills, each updated from an event. Unity calls OnEnable before Start, so the
 * first OnEnable returns early. Start then sets the slider to full health and calls OnEnable
 * itself to subscribe. Later enables subscribe again, and OnDisable unsubscribes.
 */
using System;
using System.Linq;
using Game;
using Game.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PlayerUIHandler : MonoBehaviour
    {
        /// <summary>
        /// Blocks subscribing until Start has run, so the handlers are added once on startup.
        /// </summary>
        private bool _notStarted = true;
        
        [SerializeField] private Slider healthSlider;
        
        [SerializeField] private Image pickUpImage;
        [SerializeField] private Sprite[] pickUpSprites;
        [SerializeField] private TextMeshProUGUI pickupAbilityText;

        [SerializeField] private Image radialSliderCooldown1;
        [SerializeField] private Image radialSliderCooldown2;
        
        private void Start()
        {
            Init();
            _notStarted = false;
            OnEnable();
        }

        private void OnEnable()
        {
            // If not yet started return to avoid errors due to missing references
            if (_notStarted) return;

            // Subscribe to various events provided by the PlayerEntity if needed
            PlayerEntity.inst.healthSystem.PlayerLifeChanged += OnPlayerLifeChanged;
            PlayerEntity.inst.pickUpController.PickUpChanged += OnPickUpChanged;
            PlayerEntity.inst.playerController.Action1CooldownChanged += OnAbility1CooldownChanged;
            PlayerEntity.inst.playerController.Action2CooldownChanged += OnAbility2CooldownChanged;
        }

        private void OnDisable()
        {
            // Unsubscribe events to prevent NPE
            PlayerEntity.inst.healthSystem.PlayerLifeChanged -= OnPlayerLifeChanged;
            PlayerEntity.inst.pickUpController.PickUpChanged -= OnPickUpChanged;
            PlayerEntity.inst.playerController.Action1CooldownChanged -= OnAbility1CooldownChanged;
            PlayerEntity.inst.playerController.Action2CooldownChanged -= OnAbility2CooldownChanged;
        }

        private void Init()
        {
            int maxHealth = PlayerEntity.inst.healthSystem.maxHealth;
            healthSlider.maxValue = maxHealth;
            // The bar starts full, at the player's maximum health.
            healthSlider.value = maxHealth;
        }
        
        private void OnPlayerLifeChanged(object sender, EventArgs args)
        {
            healthSlider.value = ((HealthEventArgs)args).Health;
        }
        
        private void OnPickUpChanged(object sender, EventArgs args)
        {
            PickUp newPickUp = ((PickUpEventArgs)args).PickUp;
            // Sprites are indexed by the PickUp enum's integer value, so the array must follow the
            // enum order.
            pickUpImage.sprite = pickUpSprites[(int) newPickUp];
        }
        
        public void UpdatePickUpText(PickUp newPickUp)
        {
            // Capitalises only the first letter of the enum name and keeps the rest as it is.
            pickupAbilityText.text = "Current pick-up ability: " + newPickUp.ToString().First().ToString().ToUpper() + newPickUp.ToString().Substring(1);
        }
        
        private void OnAbility1CooldownChanged(object sender, EventArgs args)
        {
            float currentCooldown = ((CooldownEventArgs)args).Current;
            float fullCooldown = ((CooldownEventArgs)args).Cooldown;

            // Current over full, e.g. 1.5 of 3 gives a half-filled ring.
            float percentVal = currentCooldown / fullCooldown;
            
            radialSliderCooldown1.fillAmount = percentVal;
        }

        private void OnAbility2CooldownChanged(object sender, EventArgs args)
        {
            float currentCooldown = ((CooldownEventArgs)args).Current;
            float fullCooldown = ((CooldownEventArgs)args).Cooldown;

            // Same mapping as ability 1, for the second ring.
            float percentVal = currentCooldown / fullCooldown;
            
            radialSliderCooldown2.fillAmount = percentVal;
        }
    }
}
