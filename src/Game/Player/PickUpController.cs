/*
 * Holds at most one collected pick-up for the player and spends it on demand. Touching a trigger
 * asks PickUpManager to collect it, and a recognised type replaces whatever was held and raises
 * PickUpChanged. Activate uses the held type: it spawns a laser or shockwave, starts a timed stat
 * boost on PlayerController, or heals through HealthSystem. It then empties the slot and raises
 * the event again. ResetAll stops boosts, destroys spawned abilities and empties the slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Abilities;
using Game.Abilities.Lasers;
using UnityEngine;

namespace Game.Player
{
    public class PickUpController : MonoBehaviour
    {
        /// <summary>
        /// Listeners get a PickUpEventArgs with the type now held, including None when the slot
        /// empties.
        /// </summary>
        public event EventHandler PickUpChanged;

        private void OnPickUpChanged(EventArgs e)
        {
            PickUpChanged?.Invoke(this, e);
        }

        [Header("Laser")]
        [SerializeField] private GameObject laserPrefab;
        [SerializeField] private Laser.LaserSettings laserSettings;

        [Header("Shockwave")]
        [SerializeField] private GameObject shockwavePrefab;
        [SerializeField] private float shockwaveScale = 10f;
        [SerializeField] private float shockwaveDuration = 1f;
        [SerializeField] private int shockwaveDamage = 1;

        [Header("Stat Ups")]
        [SerializeField] private float attackUpDuration = 5f;
        [SerializeField] private float shieldUpDuration = 5f;
        [SerializeField] private int healthUpAmount = 1;

        /// <summary>
        /// None means the slot is empty.
        /// </summary>
        private PickUp _currentPickUp = PickUp.None;

        private PlayerController _playerController;
        private HealthSystem _hs;

        private Coroutine _attackUpRoutine;
        private Coroutine _shieldUpRoutine;

        /// <summary>
        /// Laser and shockwave objects are kept here so ResetAll can destroy them. Ones already
        /// destroyed stay as Unity-null entries until then.
        /// </summary>
        private List<Transform> _abilityInstances = new List<Transform>();

        private void Awake()
        {
            _playerController = GetComponent<PlayerController>();
            _hs = GetComponent<HealthSystem>();
        }

        private void OnTriggerEnter(Collider other)
        {
            // Any trigger contact lands here. Colliders that are not spawned pick-ups come back as
            // None and are ignored.
            PickUp pickUp = PickUpManager.inst.Collect(other.transform);

            if (pickUp == PickUp.None)
            {
                return;
            }

            _currentPickUp = pickUp;
            OnPickUpChanged(new PickUpEventArgs(_currentPickUp));
        }

        public void Activate()
        {
            switch (_currentPickUp)
            {
                case PickUp.None:
                    // Returns early, so an empty slot raises no event.
                    return;
                case PickUp.Laser:
                    ActivateLaser();
                    break;
                case PickUp.Shockwave:
                    ActivateShockwave();
                    break;
                case PickUp.AttackUp:
                    // Re-activating restarts the timer. Stopping the old coroutine keeps it from
                    // switching the flag off early: a boost at t=0 and another at t=3 last until
                    // t=8, not t=5.
                    if (_attackUpRoutine != null)
                    {
                        StopCoroutine(_attackUpRoutine);
                    }

                    _attackUpRoutine = StartCoroutine(AttackUp());
                    break;
                case PickUp.ShieldUp:
                    if (_shieldUpRoutine != null)
                    {
                        StopCoroutine(_shieldUpRoutine);
                    }

                    _shieldUpRoutine = StartCoroutine(ShieldUp());
                    break;
                case PickUp.HealthUp:
                    // Heal caps the result at maxHealth.
                    _hs.Heal(healthUpAmount);
                    break;
            }

            _currentPickUp = PickUp.None;
            OnPickUpChanged(new PickUpEventArgs(_currentPickUp));
        }

        private void ActivateLaser()
        {
            Transform playerTransform = this.transform;

            GameObject laser = Instantiate(laserPrefab, playerTransform.position, playerTransform.rotation);
            DirectionalLaser directionalLaser = laser.GetComponent<DirectionalLaser>();
            directionalLaser.Initialize(laserSettings, _hs);
            directionalLaser.Activate();
            _abilityInstances.Add(laser.transform);
        }

        private void ActivateShockwave()
        {
            GameObject shockwave = Instantiate(shockwavePrefab, transform.position, Quaternion.identity);
            shockwave.GetComponent<Shockwave>().Trigger(shockwaveScale, shockwaveDuration, shockwaveDamage);
            _abilityInstances.Add(shockwave.transform);
        }

        private IEnumerator AttackUp()
        {
            _playerController.ability1UseAlternateAttackStats = true;
            // WaitForSeconds counts scaled time, so a pause (timeScale 0) lengthens the boost.
            yield return new WaitForSeconds(attackUpDuration);
            _playerController.ability1UseAlternateAttackStats = false;
        }

        private IEnumerator ShieldUp()
        {
            _playerController.ability1UseAlternateShieldStats = true;
            yield return new WaitForSeconds(shieldUpDuration);
            _playerController.ability1UseAlternateShieldStats = false;
        }

        public void ResetAll()
        {
            // Stopped coroutines never reach their reset line, so both flags are cleared by hand
            // below.
            StopAllCoroutines();
            _attackUpRoutine = null;
            _shieldUpRoutine = null;

            _playerController.ability1UseAlternateAttackStats = false;
            _playerController.ability1UseAlternateShieldStats = false;

            // Removes entries from the front until the list is empty, skipping the ones that are
            // already destroyed.
            while (_abilityInstances.Count > 0)
            {
                if (_abilityInstances[0] != null)
                {
                    Destroy(_abilityInstances[0].gameObject);
                }

                _abilityInstances.RemoveAt(0);
            }

            _currentPickUp = PickUp.None;
            OnPickUpChanged(new PickUpEventArgs(_currentPickUp));
        }
    }
}
