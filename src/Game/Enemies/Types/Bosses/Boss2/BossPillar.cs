/*
 * A boss pillar enemy that begins intact and can be cracked open and later destroyed. Fracture
 * runs only once. It sends a shockwave, sets up the laser and its colours, and starts a delayed
 * step. After 1.15 seconds that step deals damage and switches the visuals to the rotating anchor
 * and the core. While fractured, Update bobs every fracture cell. Death reaches Shatter twice:
 * through the health system's death event and through OnDeath. Shatter's flag makes it run once.
 * Fire aims the laser in 45° steps, and a shattered pillar sends a shockwave instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Abilities;
using Game.Abilities.Lasers;
using Game.Effects;
using Game.Util.Colors;
using Levels;
using UnityEngine;
using VolumetricLines;
using Random = UnityEngine.Random;

namespace Game.Enemies.Types.Bosses.Boss2
{
public class BossPillar : EnemyEntity
{
    #region Fracturing
    // anything inheriting from this enemy base class is assumed to have their own core prefab
    // unfractured core prefab models as well as models for its remnants
    public Transform unfracturedBlock;
    public Transform rotAnchor;
    public Transform shatteredRemnants;
    public Transform core;
    public List<Transform> fractureCells = new List<Transform>();
    public List<FractureBlock> fractureBlocks = new List<FractureBlock>();
    
    /// <summary>
    /// Each cell moves up and down around its starting local position. It travels ±0.1 at 0.2 units
    /// per second and turns back once it is within one frame's step of the target.
    /// </summary>
    [Serializable]
    public class FractureBlock
    {
        private Transform t;
        
        private Vector3 originalPos;
        private float verticalMovementMaxDist = 0.1f;
        private float verticalMovementSpeed = 0.2f;
        private int verticalMovementDir = 1;

        public FractureBlock(Transform t, Transform anchor)
        {
            this.t = t;
            originalPos = t.localPosition;
        }

        public void UpdateVPos()
        {
            // Starting at originalPos and moving up, the cell reaches +0.1 after 0.5 s. The full
            // swing to −0.1 then takes 1 s.
            t.localPosition += Vector3.up * verticalMovementDir * verticalMovementSpeed * Time.deltaTime;
            if (Vector3.Distance(t.localPosition, originalPos + (Vector3.up * verticalMovementMaxDist * verticalMovementDir)) < verticalMovementSpeed * Time.deltaTime)
            {
                t.localPosition = originalPos + (Vector3.up * verticalMovementMaxDist * verticalMovementDir);
                verticalMovementDir *= -1;
            }
        }
    }
    
    public float rotationSpeed = 30;
    
    public bool fractured = false;
    public bool shattered = false;
    
    #endregion Fracturing
    
    #region Feedback
    
    public Color colorOffense = Color.red;
    public Color colorDefense = Color.blue;
    public ParticleSystem shatterEffect;
    
    #endregion Feedback

    #region Attacking
    
    public enum AttackState
    {
        None,
        Rotating,
        Firing
    }
    public AttackState attackState = AttackState.None;
    public DirectionalLaser laser;
    public Laser.LaserSettings laserSettings;
    public GroundMarker laserMarker;
    public Transform target;
    public Shockwave shockwave;

    #endregion Attacking
    
    #region Init

    private void Start()
    {
        base.Start();
        foreach (Transform tr in fractureCells) {
            // Cells are wrapped once here, so fractureCells must be filled before Start.
            fractureBlocks.Add(new FractureBlock(tr, rotAnchor));
        }
        // base.Start already subscribes OnDeath, which also calls Shatter. The shattered flag
        // stops it from running a second time.
        hs.onDeathEvent += Shatter;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    private void Update()
    {
        if(!fractured) {
            return;
        }

        foreach (FractureBlock fb in fractureBlocks) {
            fb.UpdateVPos();
        }
    }

    public void Fracture()
    {
        // Both flags are checked, so a pillar that is already broken or shattered never
        // re-fractures.
        if (shattered || fractured) return;

        fractured = true;
        TriggerShockwave();
        StartCoroutine(_Fracturing());
        laser.Initialize(laserSettings, hs);
        // The colours are set from the current state, because OrderBehavior and ChaosBehavior only
        // recolour when the state changes.
        UpdateLaserColors(state);
    }

    private IEnumerator _Fracturing()
    {
        //play animation (dummy wait)
        yield return new WaitForSeconds(1.15f);

        //transition visuals
        hs.DealDamage(Mathf.Min(Mathf.RoundToInt(hs.maxHealth / 2f), Mathf.RoundToInt(hs.currentHealth * 4f / 5f)));
        unfracturedBlock.gameObject.SetActive(false);
        rotAnchor.gameObject.SetActive(true);
        shatteredRemnants.gameObject.SetActive(false);
        core.gameObject.SetActive(true);

    }

    public override void OnDeath()
    {
        // Unlike the base OnDeath, this does not destroy the GameObject. The remnants stay in the
        // scene, and later Fire calls become shockwaves.
        LevelManager.inst.EnemyDestroyed(this);

        Shatter();
    }

    public void Shatter()
    {
        if (shattered) return;
        
        shattered = true;
        TriggerShockwave();

        // disable health system to prevent shatter being called repeatedly if damagedealt is called after hp <= 0
        hs.enabled = false;
        GetComponent<Collider>().enabled = false;
        
        shatterEffect.Play();
        
        unfracturedBlock.gameObject.SetActive(false);
        rotAnchor.gameObject.SetActive(false);
        shatteredRemnants.gameObject.SetActive(true);
        core.gameObject.SetActive(true);
    }

    public void TriggerShockwave()
    {
        shockwave.Trigger();
    }

    #endregion Init
    
    public void Fire(int dir, float dist = float.NaN)
    {
        // Shattered pillars cause a shockwave instead of firing.

        if (shattered) { TriggerShockwave(); return; }
        
        // dir is rotated about Y in 45° steps. Here 0 points along +z and 2 points along +x,
        // giving eight directions.
        laser.UpdateDirection(Quaternion.Euler(0, dir * 45, 0) * Vector3.forward);
        // NaN means "keep the current distance". NaN never compares equal to anything, so it has
        // to be tested with IsNaN.
        if (!float.IsNaN(dist)) laser.UpdateDistance(dist);
        laser.Activate();
    }

    protected override void OrderBehavior()
    {
        laser.SetProjectileDestruction(true);
        UpdateLaserColors(State.Order);
    }

    protected override void ChaosBehavior()
    {
        laser.SetProjectileDestruction(false);
        UpdateLaserColors(State.Chaos);
    }

    public void UpdateLaserColors(State state)
    {
        ColorManager cm = ColorManager.inst;
        // When no ColorManager instance exists, this falls back to the inspector colours. Order
        // uses the defensive colour and Chaos uses the offensive one.
        Color c = (state == State.Order) ? (!(cm) ? colorDefense : cm.GetDefensiveColor()) : (!(cm) ? colorOffense : cm.GetOffensiveColor());

       
        laser.laserLineEffect.LineColor = c;
        foreach (VolumetricLineBehavior line in laser.laserBounceEffects) {
            line.LineColor = c;
            Renderer r = line.GetComponent<Renderer>();

            // Reading Renderer.material gives each renderer its own material instance, so only
            // this pillar is recoloured.
            r.material.color = c;
            r.material.SetColor("_EmissionColor", c);
        }

        foreach (Light l in core.GetComponentsInChildren<Light>()) {
            l.color = c;
        }

        foreach (Renderer renderer in core.GetComponentsInChildren<Renderer>()) {
            renderer.material.color = c;
            renderer.material.SetColor("_EmissionColor", c);
        }
    }
}

}
