/*
 * Drives a damaging beam through four timed phases: buildup, main, decay and downtime. Each frame
 * _LaserLoop picks a beam length or start offset, HandleHits casts rays through GetHits, rebuilds
 * laserSegments, moves hit effects and applies damage, and UpdateLineEffect redraws the line
 * pieces. The segments and their HitPairs are the shared state that effects, damage, drawing and
 * gizmos all read. Each HitPair carries its own effect instance, so an effect can carry over from
 * one frame's hits to the next. Initialize must run before Activate, and subclasses decide what
 * Activate and Deactivate do beyond switching state, such as starting the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Util;
using UnityEngine;
using UnityEngine.VFX;
using VolumetricLines;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game.Abilities.Lasers
{
    public abstract class Laser : MonoBehaviour
    {
        /// <summary>
        /// The complete configuration of a laser.
        /// </summary>
        [Serializable]
        public class LaserSettings
        {
            /// <summary>
            /// How the laser interacts with obstacles in its way
            /// </summary>
            public enum BlockMode
            {
                /// <summary>
                /// Declaration order matters: GetHits compares with &gt;= blockable, so blockable,
                /// reflectable and refractable all take the bouncing-ray path, and unblockable
                /// alone casts one straight ray.
                /// </summary>
                unblockable,
                blockable,
                reflectable,
                refractable,
            }

            /// <summary>
            /// The speed with which the laser tracks its target (0.0 - 1.0)
            /// </summary>
            public float rotationSpeed = 1.0f;

            /// <summary>
            /// The layers that are tested for collisions to damage on
            /// </summary>
            public LayerMask targetLayers;

            /// <summary>
            /// The layers that are tested for collisions to reflect on/off
            /// </summary>
            public LayerMask reflectionLayers;

            /// <summary>
            /// Reflections
            /// </summary>
            public BlockMode blockMode = BlockMode.unblockable;
            /// <summary>
            /// Extra bounces traced after the first ray: GetHits casts up to reflections + 1 rays,
            /// and Initialize creates this many extra line pieces per refraction pass.
            /// </summary>
            public int reflections = 0;
            /// <summary>
            /// Multiplies the number of bounce line pieces made in Initialize, which runs at least
            /// one pass even when this is zero.
            /// </summary>
            public int refractions = 0;
            /// <summary>
            /// When set, ApplyDamage destroys hit objects tagged Parry that have no HealthSystem.
            /// </summary>
            public bool destroyProjectiles;
            
            /// <summary>
            /// A hit with one of these tags ends its ray's hit list and becomes the start of the
            /// next bounce; GetHits compares the tags ignoring case.
            /// </summary>
            public List<string> reflectionTags = new List<string>
            {
                "Shield",
                "Environment"
            };
            
            /// <summary>
            /// The damage per second dealt by the laser
            /// </summary>
            public float dps;

            /// <summary>
            /// The width of the laser. Collision has a radius of half the width
            /// </summary>
            public float width;

            /// <summary>
            /// The maximum possible length of the laser in game units
            /// </summary>
            public float length;

            /// <summary>
            /// Whether or not the laser extends indefinitely after bounces
            /// </summary>
            public bool infReflLength = false;

            /// <summary>
            /// The duration of the laser charging
            /// </summary>
            public float buildupDuration;

            /// <summary>
            /// The duration that the laser is active
            /// </summary>
            public float mainDuration;

            /// <summary>
            /// The duration of the laser disappearing 
            /// </summary>
            public float decayDuration;
            
            /// <summary>
            /// The duration of the laser no longer existing before the object is destroyed
            /// </summary>
            public float downtimeDuration;

            /// <summary>
            /// The total duration of all four phases put together
            /// </summary>
            public float GetTotalDuration()
            {
                // For example 0.5 + 2 + 0.5 + 1 gives a total of 4 seconds.
                return buildupDuration + mainDuration + decayDuration + downtimeDuration;
            }

            [Header("Advanced Settings")]
            
            public bool staticPosition = false;
            public bool useCustomDirection = false;
        }

        /// <summary>
        /// A straight section of the laser with all hits along it
        /// </summary>
        [Serializable]
        public class LaserSegment
        {
            /// <summary>
            /// Sorted nearest first along the ray; from the second segment on, the first pair
            /// repeats the previous segment's last hit, which is where the bounce starts.
            /// </summary>
            public List<HitPair> hitPairs = new List<HitPair>();
        }
        
        /// <summary>
        /// Pairs one raycast hit with the effect shown at its point, so the effect can be handed
        /// over when the same transform is hit again on a later frame.
        /// </summary>
        [Serializable]
        public class HitPair
        {
            public RaycastHit hit;
            public VisualEffect effect;
            public Transform t;
            
            public HitPair(RaycastHit hit)
            {
                this.hit = hit;
                t = hit.transform;
            }

            public HitPair(RaycastHit hit, VisualEffect fx)
            {
                this.hit = hit;
                this.effect = fx;
                t = hit.transform;
            }
        }

        /// <summary>
        /// Current state of the laser.
        /// </summary>
        public enum LaserState
        {
            inactive,
            charging,
            active,
            ending
        }
        

        #region Members
        /// <summary>
        /// Set by Initialize; while false, Activate logs a warning and refuses to fire, and
        /// Deactivate and SetProjectileDestruction do nothing.
        /// </summary>
        [SerializeField] protected bool initialized = false;

        /// <summary>
        /// Held by reference, so SetDPS and SetProjectileDestruction change the same object the
        /// caller passed to Initialize.
        /// </summary>
        protected LaserSettings _settings;
        protected HealthSystem _shooter;

        /// <summary>
        /// Goes from inactive to charging on Activate, to active when the main phase starts, to
        /// ending after decay, and back to inactive after downtime or Deactivate.
        /// </summary>
        public LaserState state = LaserState.inactive;
        /// <summary>
        /// Rebuilt by HandleHits each frame with one entry per straight ray; UpdateHitEffects,
        /// ApplyDamage, UpdateLineEffect and the gizmos all read it.
        /// </summary>
        public List<LaserSegment> laserSegments = new List<LaserSegment>();
        public List<VisualEffect> hitEffectInstances = new List<VisualEffect>();

        public VolumetricLineBehavior laserLineEffect;
        public VisualEffect laserHitEffectPrefab;

        public VolumetricLineBehavior laserBounceEffectPrefab;
        /// <summary>
        /// Line pieces indexed by segment: Initialize puts laserLineEffect at index 0 and appends
        /// reflections × max(1, refractions) prefab instances, so reflections 2 and refractions 0
        /// give 3 pieces.
        /// </summary>
        public List<VolumetricLineBehavior> laserBounceEffects;

        /// <summary>
        /// Set by GetHits when any kept hit in the current trace is tagged Shield; later bounces in
        /// that trace then cast against reflectionLayers.
        /// </summary>
        public bool parriedByShield;
        
        #endregion


        #region Abstract Methods

        /// <summary>
        /// Sets behaviour unique to the child class that is called at the end of Activate().
        /// </summary>
        protected abstract void _CustomActivate();

        /// <summary>
        /// Sets behaviour unique to the child class that is called at the end of Deactivate().
        /// </summary>
        protected abstract void _CustomDeactivate();
        #endregion

        #region Getters

        public LaserSettings GetSettings()
        {
            return _settings;
        }

        public HealthSystem GetShooter()
        {
            return _shooter;
        }

        /// <summary>
        /// Sets the DPS of a laser to the given value.
        /// </summary>
        /// <param name="dps">Damage per second to set</param>
        public void SetDPS(float dps)
        {
            // Does nothing until Initialize has supplied settings.
            if (_settings != null)
            {
                _settings.dps = dps;
            }
        }

        #endregion

        #region Graphical Updates
        
        /// <summary>
        /// Updates the line/glow effect, setting its length according to {settings.length}
        /// </summary>
        public void UpdateLineEffect(float dist = float.NaN, float startDist = float.NaN)
        {
            // Unblockable: one straight line along forward from startDist to dist, where NaN means
            // a start of 0 and an end at the full settings length. Points are passed in this
            // transform's local space.
            if (_settings.blockMode == LaserSettings.BlockMode.unblockable)
            {
                float distance = float.IsNaN(dist) ? _settings.length : dist;
                Vector3 origin = transform.position + transform.forward * (float.IsNaN(startDist) ? 0 : startDist);
            
                Vector3 target = transform.position + (transform.forward * distance);
            
                // A distance of zero, as in CustomReset's UpdateLineEffect(0,0), hides the line.
                laserLineEffect.gameObject.SetActive(distance > 0);
                laserLineEffect.SetStartAndEndPoints(
                    transform.InverseTransformPoint(origin),
                    transform.InverseTransformPoint(target)
                );
                return;
            }
            
            // Bouncing path: draw one piece per traced segment, taking each drawn length off the
            // remaining budget in dist.
            if (laserSegments.Count > 0)
            {
                Vector3 pos = transform.position;
                if (float.IsNaN(dist)) dist = _settings.length;
                int i = 1;
                if (laserSegments.Count >= 1 && laserSegments[0].hitPairs.Count > 0)
                {
                    // The first piece runs from the laser to segment 0's last hit; for example,
                    // length 10 with that hit 4 units away leaves 6 in dist for later pieces.
                    dist -= Vector3.Distance(pos, laserSegments[0].hitPairs.Last().hit.point);
                    
                    laserBounceEffects[0].gameObject.SetActive(true);
                    laserBounceEffects[0].SetStartAndEndPoints(transform.InverseTransformPoint(pos),
                        transform.InverseTransformPoint(laserSegments[0].hitPairs.Last().hit.point));
                    
                    for (; i < laserSegments.Count; i++)
                    {
                        // A later segment starts at its first pair, the copied bounce point, and
                        // ends at its last hit.
                        dist -= Vector3.Distance(laserSegments[i].hitPairs[0].hit.point, laserSegments[i].hitPairs.Last().hit.point);

                        laserBounceEffects[i].gameObject.SetActive(true);
                        laserBounceEffects[i].SetStartAndEndPoints(
                            transform.InverseTransformPoint(laserSegments[i].hitPairs[0].hit.point),
                            transform.InverseTransformPoint(laserSegments[i].hitPairs.Last().hit.point)
                        );
                    }
                }
                else if (parriedByShield)
                {
                    laserBounceEffects[0].gameObject.SetActive(true);
                    Vector3 origin = transform.position;
                    Vector3 dir = transform.forward;
                    Vector3 target = origin + dir *
                        laserSegments[0].hitPairs.Last().hit.distance;
                    
                    laserBounceEffects[0].SetStartAndEndPoints(transform.InverseTransformPoint(origin),
                        transform.InverseTransformPoint(target));
                }
                else
                {
                    i--;
                }

                // One open-ended tail is drawn while budget remains (or reflected length is
                // unlimited) and the piece index is still within reflections + 1; it starts at the
                // previous segment's last hit, or at the laser itself when i is 0.
                if ((dist > 0 || _settings.infReflLength) && i < _settings.reflections + 1)
                {
                    laserBounceEffects[i].gameObject.SetActive(true);

                    Vector3 newOrigin = i > 0
                        ? laserSegments[i - 1].hitPairs.Last().hit.point
                        : transform.position;
                    // The tail reflects the previous segment's incoming direction off the normal
                    // of its last hit; that direction is measured from the segment's first pair,
                    // or from the laser when the segment has only one pair.
                    Vector3 bounceDir = i > 0
                        ? Vector3.Reflect(
                            (laserSegments[i - 1].hitPairs.Last().hit.point -
                             (laserSegments[i - 1].hitPairs.Count > 1
                                 ? laserSegments[i - 1].hitPairs[0].hit.point
                                 : transform.position)).normalized,
                            laserSegments[i - 1].hitPairs.Last().hit.normal)
                        : transform.forward;
                    // Flattened to the horizontal plane before normalizing, matching the y-zeroed
                    // normals in GetHits.
                    bounceDir.y = 0;
                    // With infReflLength the tail is drawn 1000 units long whatever dist holds.
                    Vector3 newTarget = newOrigin + bounceDir.normalized * (_settings.infReflLength ? 1000 : dist);
                    
                    laserBounceEffects[i].SetStartAndEndPoints(transform.InverseTransformPoint(newOrigin),
                        transform.InverseTransformPoint(newTarget));

                    dist = 0;
                    if (i == 0 && _settings.reflections > 0)
                    {
                        i++;
                        
                        laserBounceEffects[i].gameObject.SetActive(true);
                    }
                    
                    i++;
                }

                // Every piece past the last one used is hidden, so pieces left over from a longer
                // path on an earlier frame disappear.
                for (; i < laserBounceEffects.Count; i++)
                {
                    laserBounceEffects[i].gameObject.SetActive(false);
                }
            }
            else
            {
                // Unity's overloaded bool check makes this return once the component or its object
                // has been destroyed.
                if (!this || !gameObject) return;
                
                // No segments: hide all pieces, then redraw piece 0 straight along forward for
                // dist, or for the full length when dist is NaN.
                foreach (VolumetricLineBehavior behavior in laserBounceEffects)
                {
                    behavior?.gameObject?.SetActive(false);
                }
                
                int i = 0;
                
                laserBounceEffects[i].gameObject.SetActive(true);
                Vector3 newOrigin = i > 0
                    ? laserSegments[i - 1].hitPairs.Last().hit.point
                    : transform.position;
                Vector3 bounceDir = i > 0
                    ? Vector3.Reflect(
                        (laserSegments[i - 1].hitPairs.Last().hit.point - laserSegments[i - 1].hitPairs[0].hit.point).normalized,
                        laserSegments[i - 1].hitPairs.Last().hit.normal)
                    : transform.forward;
                laserBounceEffects[i].SetStartAndEndPoints(transform.InverseTransformPoint(newOrigin),
                    transform.InverseTransformPoint(
                        newOrigin + bounceDir * (float.IsNaN(dist) ? _settings.length : dist)));
            }

        }

        /// <summary>
        /// Updates the hit effect of being hit by a laser, placing it at the position of
        /// the laser's target.
        /// </summary>
        public void UpdateHitEffects(List<HitPair> oldHits = null)
        {
            // When the previous frame's pairs are passed in, matching them by hit transform lets
            // an object that is still hit keep its running effect. Matched pairs are taken out of
            // oldHits, so only the unmatched ones get stopped.
            if (oldHits != null)
            {
                // Check which old hits are now newly relevant to avoid destroying the effect
                for (int i = 0; i < laserSegments.Count; i++)
                {
                    LaserSegment segment = laserSegments[i];
                    for (int j = 0; j < segment.hitPairs.Count; j++)
                    {
                        // A later segment's first pair is the copied bounce point, already covered
                        // by the previous segment's last pair, so it is skipped to keep one effect
                        // per point.
                        if (i > 0 && j == 0) continue;
                        
                        HitPair curPair = segment.hitPairs[j];
                        // Only the first remaining old pair with the same transform is reused, so
                        // two hits on one object each claim a separate old effect.
                        HitPair old = oldHits.Find(x => x.hit.transform == curPair.hit.transform);
                        if (old != null)
                        {
                            curPair.effect = old.effect;
                            oldHits.Remove(old);
                        }
                    }
                    // Hits have been depleted
                    if (oldHits.Count == 0) break;
                }
                // Destroy all hit effects that don't need to continue
                RemoveOldHitEffects(oldHits);
            }
            
            // Update all hit effects to their current position
            for (var i = 0; i < laserSegments.Count; i++)
            {
                LaserSegment segment = laserSegments[i];
                for (var j = 0; j < segment.hitPairs.Count; j++)
                {
                    if (i > 0 && j == 0) continue;
                    
                    HitPair hit = segment.hitPairs[j];
                    // A pair with no effect gets a newly spawned one that starts playing; every
                    // pair's effect is then moved to its current hit point.
                    if (hit.effect == null)
                    {
                        hit.effect = Instantiate(laserHitEffectPrefab);
                        // Parented to the level's projectile holder rather than to the laser, so
                        // effects do not move or vanish with the laser object.
                        hit.effect.transform.parent = Levels.LevelManager.inst.projectileHolder;
                        hit.effect.Play();
                    }
                    hit.effect.transform.position = hit.hit.point;
                }
            }
        }

        /// <summary>
        /// Stops each effect and hands its object to DelayedSelfDestruct with 2 instead of
        /// destroying it at once; pairs without an effect are skipped, and the pairs stay in
        /// whatever list held them.
        /// </summary>
        public void RemoveOldHitEffects(List<HitPair> oldHits)
        {
            foreach (HitPair entry in oldHits)
            {
                if (entry.effect != null)
                {
                    entry.effect.Stop();
                    entry.effect.gameObject.AddComponent<DelayedSelfDestruct>().SelfDestruct(2);
                }
            }
        }

        private IEnumerator _RemoveOldHitEffectsHelper(List<HitPair> oldHits)
        {
            while (oldHits.Count > 0)
            {
                yield return new WaitForSeconds(1);
                for (int i = 0; i < oldHits.Count; i++)
                {
                    if (oldHits[i].effect.aliveParticleCount == 0)
                    {
                        Destroy(oldHits[i].effect.gameObject);
                        oldHits.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
        
        #endregion

        #region Core Methods

        /// <summary>
        /// Initializes a laser, providing it with the necessary values
        /// </summary>
        /// <param name="settings">The laser settings</param>
        /// <param name="shooter">The entity that shot it</param>
        public virtual void Initialize(LaserSettings settings, HealthSystem shooter)
        {
            initialized = true;

            _settings = settings;
            _shooter = shooter;
            
            // laserLineEffect doubles as bounce piece 0, so it goes into laserBounceEffects before
            // any extra pieces.
            laserLineEffect.LineWidth = _settings.width;
            laserBounceEffects.Add(laserLineEffect);
            
            if (_settings.blockMode == LaserSettings.BlockMode.reflectable||
                _settings.blockMode == LaserSettings.BlockMode.refractable)
            {
                // Extra pieces are made only for the reflectable and refractable modes,
                // reflections per pass over max(1, refractions) passes; each sits at the laser's
                // origin with its rotation and the configured width.
                for (int j = 0; j < Mathf.Max(1, _settings.refractions); j++)
                {
                    for (int i = 0; i < _settings.reflections; i++)
                    {
                        var instance = Instantiate(laserBounceEffectPrefab);
                        instance.transform.parent = transform;
                        instance.transform.localPosition = Vector3.zero;
                        instance.transform.rotation = transform.rotation;
                        instance.LineWidth = _settings.width;
                        laserBounceEffects.Add(instance);
                    }
                }
            }
        }

        public void Activate()
        {
            // Only an initialized, inactive laser starts, so a second Activate while charging or
            // active is ignored.
            if (state != LaserState.inactive || !initialized)
            {
                if (!initialized)
                {
                    Debug.LogWarning("Warning! Laser on " + transform.name +
                                     " is supposed to fire but was not initialized properly!");
                }

                return;
            }

            // State becomes charging before the subclass hook runs, so the hook already sees the
            // laser as started.
            state = LaserState.charging;
            _CustomActivate();
        }

        public void Deactivate()
        {
            // Stops every current hit effect and then lets the subclass stop its own behaviour;
            // the segments are left for the subclass to clear, for example through CustomReset.
            if (state == LaserState.inactive || !initialized) return;
            
            state = LaserState.inactive;
            
            List<HitPair> allHits = new List<HitPair>();
            foreach (var segment in laserSegments)
            {
                allHits.AddRange(segment.hitPairs);
            }
            RemoveOldHitEffects(allHits);
            _CustomDeactivate();
        }

        /// <summary>
        /// Resets the laser without destroying it for further use.
        /// </summary>
        public virtual void CustomReset()
        {
            // With the segments cleared, UpdateHitEffects has nothing to place, and
            // UpdateLineEffect(0,0) draws zero length: an unblockable laser hides its line, and a
            // bouncing one keeps only a zero-length first piece.
            state = LaserState.inactive;
            laserSegments.Clear();
            UpdateHitEffects();
            UpdateLineEffect(0,0);
        }
        
        /// <summary>
        /// Manages the full laser loop from buildup to destruction
        /// </summary>
        /// <returns>Empty IEnumerator</returns>
        protected IEnumerator _LaserLoop()
        {
            // Buildup: the beam grows from 0 to full length in step with elapsed time. For
            // example, with length 10 and a 2 s buildup, after 0.5 s the timer is 1.5 and
            // totalDist is 10 × 0.5 / 2 = 2.5.
            var timer = _settings.buildupDuration;
            var totalDist = 0f;
            // The phase ends once the timer drops below zero, so its last frame can set totalDist
            // slightly past the full length.
            while (timer >= 0)
            {
                timer -= Time.deltaTime;
                totalDist = _settings.length * (_settings.buildupDuration - timer) / _settings.buildupDuration;                
                HandleHits(totalDist);
                UpdateLineEffect(totalDist);
                // Waits one frame, so hits and drawing are updated once per frame.
                yield return null;
            }
            
            // Main phase: the NaN defaults make HandleHits and UpdateLineEffect use the full
            // settings length every frame.
            timer = _settings.mainDuration;
            state = LaserState.active;
            while (timer >= 0)
            {
                timer -= Time.deltaTime;
                HandleHits();
                UpdateLineEffect();
                yield return null;
            }
            
            // Decay: the far end stays at full length while the start moves out toward it. For
            // example, with length 10 and a 1 s decay, after 0.25 s currentStart is 2.5. The clamp
            // stops the start from passing the end on the last frame.
            timer = _settings.decayDuration;
            var currentStart = 0f;
            totalDist = _settings.length;
            while (timer >= 0)
            {
                timer -= Time.deltaTime;
                currentStart = _settings.length * (_settings.decayDuration - timer) / _settings.decayDuration;
                if (currentStart > totalDist) currentStart = totalDist;
                HandleHits(totalDist, currentStart);
                UpdateLineEffect(totalDist, currentStart);
                yield return null;
            }

            // Hit effects are stopped once the beam is gone, but the segments stay filled, since
            // nothing casts during downtime.
            List<HitPair> allHits = new List<HitPair>();
            foreach (var segment in laserSegments)
            {
                allHits.AddRange(segment.hitPairs);
            }
            RemoveOldHitEffects(allHits);
            
            // A negative downtime destroys the object; Unity carries out Destroy at the end of the
            // frame, so the lines after it still run.
            if (_settings.downtimeDuration < 0) Destroy(gameObject);

            state = LaserState.ending;

            UpdateLineEffect(0,0);
            
            // Downtime: the laser stays in the ending state with nothing drawn, then returns to
            // inactive so Activate can fire it again.
            timer = _settings.downtimeDuration;
            while (timer >= 0)
            {
                timer -= Time.deltaTime;
                yield return null;
            }
            state = LaserState.inactive;
        }

        #endregion

        #region Hit Detection

        public void HandleHits(float dist = float.NaN, float startDist = float.NaN)
        {
            // Nothing is cast, drawn or damaged while the game is paused, so segments and effects
            // keep their last state.
            if (GamePause.instance.paused) return;
            
            (List<RaycastHit> flatHits, List<List<RaycastHit>> laserList) = GetHits(dist, startDist);

            // Gathers the previous frame's pairs; UpdateHitEffects reuses their effects for
            // transforms still hit and stops the rest.
            List<HitPair> oldHits = new List<HitPair>();

            if (laserList.Count < -1)
            {
                var left = new List<HitPair>();
                var hit = false;
                int index = 0;
                for (int i = 0; i < laserSegments.Count; i++)
                {
                    if (!hit)
                    {
                        if (laserList[i].Count != laserSegments[i].hitPairs.Count)
                        {
                            index = i;
                            hit = true;
                            oldHits.AddRange(laserSegments[i].hitPairs);
                            laserSegments.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            for (int j = 0; j < laserList[i].Count; j++)
                            {
                                if (laserSegments[i].hitPairs[j].hit.transform != laserList[i][j].transform)
                                {
                                    index = i;
                                    hit = true;
                                    oldHits.AddRange(laserSegments[i].hitPairs.GetRange(j, laserSegments[i].hitPairs.Count - j));
                                    if (j != 0)
                                    {
                                        left.AddRange(laserSegments[i].hitPairs.GetRange(0, j));
                                    }
                                    
                                    laserSegments.RemoveAt(i);
                                    i--;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        oldHits.AddRange(laserSegments[i].hitPairs);
                        laserSegments.Remove(laserSegments[i]);
                    }
                }
                
                for (int i = index; i < laserList.Count; i++)
                {
                    if (laserSegments.Count <= i)
                    {
                        laserSegments.Add(new LaserSegment());
                    }
                    for (int j = 0; j < laserList[i].Count; j++)
                    {
                        if (i != index || j >= left.Count)
                            laserSegments[i].hitPairs.Add(new HitPair(laserList[i][j]));
                    }
                }
            }
            else
            {
                // All previous pairs move to oldHits, and the segments are rebuilt, one per cast
                // section, with fresh HitPairs that start without effects.
                foreach (var segment in laserSegments)
                {
                    oldHits.AddRange(segment.hitPairs);
                }
                laserSegments.Clear();
                foreach (List<RaycastHit> section in laserList)
                {
                    LaserSegment segment = new LaserSegment();
                    foreach (RaycastHit hit in section)
                    {
                        segment.hitPairs.Add(new HitPair(hit));
                    }
                    laserSegments.Add(segment);
                }
            }

            // Effects are matched before damage is applied, and ApplyDamage can still drop pairs
            // for destroyed projectiles, so their effects stay until a later frame leaves them
            // unmatched.
            UpdateHitEffects(oldHits);
            ApplyDamage();
        }

        public void ApplyDamage()
        {
            // Damage is dps scaled by frame time, so a 20 dps laser deals 20 × 0.016 = 0.32 per
            // frame at 60 fps. An object that shows up in several pairs, including a repeated
            // bounce point, takes that damage once for each pair.
            for (var i = 0; i < laserSegments.Count; i++)
            {
                LaserSegment segment = laserSegments[i];
                for (var j = 0; j < segment.hitPairs.Count; j++)
                {
                    HitPair pair = segment.hitPairs[j];

                    try
                    {
                        HealthSystem hs = pair.hit.transform.GetComponent<HealthSystem>();
                        if (hs != null)
                        {
                            hs.DealDamage(_settings.dps * Time.deltaTime);
                        }
                        else if (pair.hit.transform.tag == "Parry" && _settings.destroyProjectiles)
                        {
                            Debug.Log($"[LASER]: Destroyed proj");
                            Destroy(pair.hit.transform.gameObject);
                            segment.hitPairs.RemoveAt(j);
                            j--;
                        }
                    }
                    catch (Exception)
                    {
                        Debug.LogError(pair);
                        Debug.LogError(pair.hit);
                        Debug.LogError(pair.hit.transform);
                        throw;
                    }
                }

                // A segment emptied by projectile removal is dropped, and i steps back to keep the
                // loop aligned.
                if (segment.hitPairs.Count == 0)
                {
                    laserSegments.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Returns every hit as one flat list and also grouped per straight ray. The cast starts
        /// startDist along forward and covers dist − startDist, where NaN means full length and
        /// zero start; for example, dist 10 and startDist 4 cast 6 units from 4 units out.
        /// </summary>
        public virtual (List<RaycastHit>, List<List<RaycastHit>>) GetHits(float dist = float.NaN, float startDist = float.NaN)
        {
            Vector3 position = transform.position;
            position.y = 0.5f; // Kind of a bandaid solution but it fixes ground hits
            
            if (!float.IsNaN(startDist))
                position += transform.forward * startDist;
            
            var distToTravel = (float.IsNaN(dist) ? _settings.length : dist) - (float.IsNaN(startDist) ? 0 : startDist);
            
            // Bouncing modes cast up to reflections + 1 rays, each one starting at the last kept
            // hit of the ray before it.
            if (_settings.blockMode >= LaserSettings.BlockMode.blockable)
            {
                List<List<RaycastHit>> hitList = new List<List<RaycastHit>>();
                List<RaycastHit> hits = new List<RaycastHit>();

                var bouncePosition = position;
                var bounceDir = transform.forward;
                
                var bounce = 0;

                // Cleared for each trace, so it reports only a shield hit during this call.
                parriedByShield = false;

                var foundAll = true;
                while (bounce < _settings.reflections + 1)
                {
                    // After the first ray, a shield parry switches the mask to reflectionLayers;
                    // otherwise targetLayers is used.
                    var localHits = new List<RaycastHit>(Physics.RaycastAll(
                        bouncePosition,
                        bounceDir,
                        distToTravel,
                        bounce > 0 && parriedByShield ? _settings.reflectionLayers : _settings.targetLayers
                    ));
                    // RaycastAll returns hits in no set order, so they are sorted nearest first
                    // before the list is cut at a reflector.
                    localHits.Sort(CompareHitDistances);

                    // A ray that hits nothing ends the trace and returns what earlier rays found,
                    // so a first ray with no hits returns empty lists.
                    if (localHits.Count == 0)
                    {
                        return (hits, hitList);
                    }

                    // The first hit whose tag is in reflectionTags cuts the list just after
                    // itself, so a ray passes through everything up to the first reflecting
                    // surface. foundAll ends up saying whether the last kept hit is such a
                    // surface, and when it is not, the trace stops after this ray.
                    for (var j = 0; j < localHits.Count; j++)
                    {
                        if (localHits[j].transform.tag == "Shield")
                        {
                            parriedByShield = true;
                        }

                        if (_settings.reflectionTags.Exists(x => x.ToLower() == localHits[j].transform.tag.ToLower()))
                        {
                            localHits.RemoveRange(
                                j + 1,
                                localHits.Count - (j + 1)
                            );
                            foundAll = true;
                        }
                        else
                            foundAll = false;
                    }

                    // From the second ray on, the previous ray's last hit is put first, so each
                    // segment begins at its bounce point.
                    if (bounce > 0)
                    {
                        var toAppend = hitList[bounce - 1].Last();
                        localHits.Insert(0, toAppend);
                    }
                    
                    // The remaining length shrinks by the distance to this ray's last hit; for
                    // example, 10 units with a wall at 4 leaves 6 for the reflected ray.
                    distToTravel -= Vector3.Distance(bouncePosition, localHits.Last().point);
                    
                    hitList.Add(localHits);
                    hits.AddRange(localHits);

                    bouncePosition = localHits.Last().point;
                    var normal = localHits.Last().normal;
                    // The normal is flattened so reflections stay in the horizontal plane.
                    normal.y = 0;
                    bounceDir = Vector3.Reflect(bounceDir, normal.normalized);
                    
                    bounce++;
                    if (!foundAll) break;
                }
                
                return (hits, hitList);
            }
            
            // Unblockable: one straight ray whose hits, in RaycastAll's order, are returned both
            // as the flat list and as a single section.
            var foundHits = new List<RaycastHit>(Physics.RaycastAll(
                position,
                transform.forward,
                distToTravel,
                _settings.targetLayers
            ));
            return (foundHits, new List<List<RaycastHit>>{foundHits});
        }

        /// <summary>
        /// Mirrors the origin-to-hit direction v across the hit normal n as v − 2(v·n)n and returns
        /// a ray from the hit point along it. The remaining length is originDist minus the hit
        /// distance, so originDist 10 and a hit at 4 leave 6.
        /// </summary>
        public Tuple<Ray, float> GetBounce(Vector3 origin, RaycastHit hit, float originDist)
        {
            var inDir = hit.point - origin;
            var outDir = inDir - 2 * (Vector3.Dot(inDir, hit.normal) * hit.normal);
            Ray bounceRay = new Ray(
                hit.point,
                outDir.normalized);
            var dist = originDist - hit.distance;
            
            return new Tuple<Ray, float>(bounceRay, dist);
        }


        /// <summary>
        /// Sorts hits nearest first when passed to List.Sort.
        /// </summary>
        private static int CompareHitDistances(RaycastHit a, RaycastHit b)
        {
            return a.distance.CompareTo(b.distance);
        }
        
        #endregion

        public void SetProjectileDestruction(bool b)
        {
            // Ignored before Initialize; afterwards it writes into the shared settings object.
            if (!initialized) return;
            _settings.destroyProjectiles = b;
        }

        #region Unity Functions

        void OnDrawGizmos()
        {
            // Draws only when the first pair still has a transform: yellow from the laser to the
            // first hit and along each segment, plus a small red, green and blue axis cross at
            // every hit.
            if (laserSegments.Count > 0 && laserSegments[0].hitPairs != null && laserSegments[0].hitPairs.Count > 0 && laserSegments[0].hitPairs[0].hit.transform != null)
            {
                Debug.DrawLine(transform.position, laserSegments[0].hitPairs[0].hit.point, Color.yellow);
                foreach (var segment in laserSegments)
                {
                    Debug.DrawLine(
                        segment.hitPairs[0].hit.point,
                        segment.hitPairs[segment.hitPairs.Count - 1].hit.point,
                        Color.yellow);
                    foreach (var hit in segment.hitPairs)
                    {
                        Debug.DrawRay(hit.hit.point, Vector3.up, Color.green);
                        Debug.DrawRay(hit.hit.point, Vector3.forward, Color.blue);
                        Debug.DrawRay(hit.hit.point, Vector3.right, Color.red);
                    }
                }
            }
        }


        /// <summary>
        /// Hit effects live under the level's projectile holder rather than the laser, so they are
        /// stopped here instead of being destroyed along with it.
        /// </summary>
        private void OnDestroy()
        {
            List<HitPair> allHits = new List<HitPair>();
            foreach (var segment in laserSegments)
            {
                allHits.AddRange(segment.hitPairs);
            }
            RemoveOldHitEffects(allHits);
        }
        #endregion
    }
}
