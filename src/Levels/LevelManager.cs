using Game;
using Game.Enemies.Movement;
using Game.Enemies.Types;
using Game.Player;
using Game.Utilities;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Levels
{
    /// <summary> This Singleton class handles Levels. </summary>
    public class LevelManager : MonoBehaviour
    {
        #region Static

        /// <summary> Singleton isntance reference. </summary>
        public static LevelManager inst;

        /// <summary>
        /// Being static, the difficulty outlives this instance and scene reloads.
        /// </summary>
        private static int difficulty = 1; // 0 = Game Journalist, 1 = Easy (Default), 2 = Normal, 3 = Hard, 4 = Impossible

        #endregion

        #region Serialisation
        ////////////
        // GLOBAL //
        ////////////

        /// <summary> Holds reference to all level objects as children for easier cleanup. </summary>
        public Transform levelHolder;

        /////////////////////////
        // PROGRESSION COUNTER //
        /////////////////////////

        /// <summary> Determines the Mode of Progression counter value calculation. </summary>
        [Header("Progression Counter")]
        public ProgressionCounterMode progressionCounterMode;

        /// <summary> How many enemies were defeated, if mode = ProgressionCounterMode.enemyCount. </summary>
        public long killCount;

        /// <summary> How many enemies are in the level, if mode = ProgressionCounterMode.enemyCount. </summary>
        public long totalEnemyCount;

        /// <summary> How much hp the enemies have left, if mode = ProgressionCounterMode.enemyHP. </summary>
        public long remainingEnemyHP;

        /// <summary> How much HP the enemies have in total, if mode = ProgressionCounterMode.enemyHP. </summary>
        public long totalEnemyHP;

        //////////////////
        // FLOOR TILING //
        //////////////////

        /// <summary> References the holder object for floor tiles for easier cleanup. </summary>
        [Header("Floor Generation")]
        public Transform floorHolder;

        /// <summary> References the floor tile prefab. </summary>
        public Transform floorTilePrefab;

        /// <summary> How many floor tiles to generate, x and y dimension will be multiplied with floorTileSize,
        /// then one half will be placed on either side of the center. </summary>
        public Vector2Int floorSize;

        /// <summary> How large is one floor tile on the relative xz-axis. </summary>
        public Vector2 floorTileSize;

        /// <summary> How far should the floor tiles "change their height" when reaching a healthbar position. </summary>
        public float floorAnimationDistance = 5.0f;

        /// <summary> how high should the floor tiles change their height when reaching a healthbar position. </summary>
        public float floorAnimationScale = 1;

        /// <summary> How fast floor tiles should animate. </summary>
        public float floorAnimationSpeed = 1;

        /// <summary> Holds instances of all Floor Tiles for hp referencing. </summary>
        public List<FloorTile> floorTiles = new();

        //////////////////
        // WAVE SYSTEM  //
        //////////////////
        #region Level and Wave Management

        /// <summary> A list of all level prefabs. </summary>
        public List<Level> levels = new();

        /// <summary> Holds reference to all enemies as children for easier cleanup. </summary>
        [Header("Level and Wave Management")]
        public Transform enemyHolder;

        /// <summary> Holds enemy instances for easier cleanup. </summary>
        public List<EnemyEntity> enemyInstances = new();

        /// <summary> Holds reference to all projectiles as children for easier cleanup. </summary>
        public Transform projectileHolder;

        /// <summary> Holds enemy projectile instances for easier cleanup. </summary>
        public List<Transform> enemyProjectiles = new();

        /// <summary> Holds level object instances for easier cleanup. </summary>
        public List<Transform> levelObjectInstances = new();

        /// <summary> Stores the current level index. </summary>
        public int currentLevel = -1; // -1 = No level, 0...n = Level

        /// <summary> Stores the current wave index. </summary>
        public int currentWave = -1; // -1 = No wave, 0...n = Wave

        /// <summary> How long to wait if a level does not define a wave delay. </summary>
        public float defaultWaveDelay = 5.0f;

        /// <summary> If a runner is left, what health percentage do they have to fall bellow to enrage. </summary>
        public float enrageThreshold = 0.1f;

        /// <summary> If runners are "enraged"</summary>
        public bool enrageRunners = false;

        /// <summary> How many runners there currently are.</summary>
        public int currentRunners = 0;

        /// <summary> How many runners this wave has.</summary>
        public int totalRunners = 0;

        /// <summary> How many enemies currently spawn in the level. </summary>
        public int currentWaveEnemyCount = 0;
        #endregion
        #endregion

        #region Lifecycle Events

        // Awake is called when the script instance is being loaded
        void Awake()
        {
            if (inst == null)
            {
                inst = this;
            }
            else if (inst != this)
            {
                // The whole duplicate GameObject is removed, not just this component.
                Destroy(gameObject);
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            if (LevelInfoHolder.instance)
            {
                // Level data from LevelInfoHolder takes precedence over the serialized list.
                levels = LevelInfoHolder.instance.levels;
            }

            GenerateFloor();

            // Falls back to level 0 when no SettingsManager exists.
            int level = SettingsManager.instance ? SettingsManager.instance.levelIndex : 0;
            if (level == IngameUIHandler.inst.tutorialLevelIndex)
            {
                // The tutorial level is paused before it starts.
                StateManager.inst.Pause();
            }

            StartLevel(level);
        }

        // Update is called once per frame
        void Update()
        {

        }
        #endregion

        public static void SetDifficulty(int diff)
        {
            // Only the lower bound is clamped. Values above 4 make DifficultyToString return null
            // and both multipliers return 1.
            difficulty = Mathf.Max(0, diff);
        }

        public static int GetDifficulty()
        {
            return difficulty;
        }

        public static string DifficultyToString(int _difficulty = -1)
        {
            if (_difficulty == -1)
            {
                return DifficultyToString(difficulty);
            }
            else if (_difficulty == 0)
            {
                return "Game Journalist";
            }
            else if (_difficulty == 1)
            {
                return "Easy";
            }
            else if (_difficulty == 2)
            {
                return "Normal";
            }
            else if (_difficulty == 3)
            {
                return "Hard";
            }
            else if (_difficulty == 4)
            {
                return "Impossible";
            }
            // Any value outside -1 to 4 has no name.
            return null;
        }

        /// <summary> Returns a number between 0.5 and 5 depending on difficulty. If no parameter is given, the current static difficulty is used. </summary>
        public static float DifficultyToStatMultiplier(int _difficulty = -1)
        {
            if (_difficulty == -1)
            {
                return DifficultyToStatMultiplier(difficulty);
            }
            else if (_difficulty == 0)
            {
                // Levels 0 and 1 share the same stat multiplier.
                return 0.5f;
            }
            else if (_difficulty == 1)
            {
                return 0.5f;
            }
            else if (_difficulty == 2)
            {
                return 1f;
            }
            else if (_difficulty == 3)
            {
                return 2f;
            }
            else if (_difficulty == 4)
            {
                return 5f;
            }
            // Unknown difficulties fall back to neutral scaling.
            return 1f;
        }

        /// <summary> Returns a number between 0.5 and 1.5 depending on difficulty. If no parameter is given, the current static difficulty is used. </summary>
        public static float DifficultyToSpeedMultiplier(int _difficulty = -1)
        {
            if (_difficulty == -1)
            {
                return DifficultyToSpeedMultiplier(difficulty);
            }
            else if (_difficulty == 0)
            {
                return 0.5f;
            }
            else if (_difficulty == 1)
            {
                return 0.75f;
            }
            else if (_difficulty == 2)
            {
                return 1f;
            }
            else if (_difficulty == 3)
            {
                return 1.25f;
            }
            else if (_difficulty == 4)
            {
                return 1.5f;
            }
            // Unknown difficulties fall back to neutral speed.
            return 1f;
        }


        /// <summary> Calculates Level Progression based on current progression counter mode </summary>
        /// <returns> Level Progression in a range [0.0, 1.0]. It is highly recomended to clamp the results. </returns>
        public float GetProgression()
        {
            switch (progressionCounterMode)
            {
                case ProgressionCounterMode.wave:
                    // No level or wave running counts as complete.
                    if (currentWave < 0 || currentLevel < 0)
                        return 1;
                    // With 5 waves and currentWave 2 this gives 0.4. It reaches 1 once currentWave
                    // passes the last wave.
                    return (float)currentWave / levels[currentLevel].waves.Count;
                case ProgressionCounterMode.enemyCount:
                    return (float)killCount / totalEnemyCount;
                case ProgressionCounterMode.enemyHP:
                    // With 300 of 1200 HP remaining this gives 0.75.
                    return 1 - ((float)remainingEnemyHP / totalEnemyHP); // Total HP of enemies - Damage done = Rhp of levvel left; (Rhp of level left) / (total HP) = 1 - (remaining ... / total ...)
                default:
                    return 1;
            }
        }

        public float GetProgression(ProgressionCounterMode pcm)
        {
            // Stores the mode permanently, so later calls without a parameter use it too.
            progressionCounterMode = pcm;
            return GetProgression();
        }

        /// <summary> Generate floor tiles </summary>
        public void GenerateFloor()
        {
            // Clearing first keeps repeated calls from stacking tiles.
            if (floorTiles.Count > 0)
            {
                ClearFloor();
            }

            if (floorHolder == null)
            {
                if (levelHolder == null)
                {
                    levelHolder = new GameObject("LevelHolder").transform;
                    levelHolder.position = Vector3.zero;

                    if (enemyHolder != null)
                    {
                        Destroy(enemyHolder.gameObject);
                    }

                    if (projectileHolder != null)
                    {
                        Destroy(projectileHolder.gameObject);
                    }
                }

                floorHolder = new GameObject("FloorHolder").transform;
                floorHolder.parent = levelHolder;
            }

            for (int i = 0; i < floorSize.x; i++)
            {
                for (int j = 0; j < floorSize.y; j++)
                {
                    Transform ft = Instantiate(floorTilePrefab);
                    // Integer division centres the tiles. A count of 5 gives indexes -2 to 2,
                    // while a count of 4 gives -2 to 1.
                    ft.transform.position = new Vector3((i - floorSize.x / 2) * floorTileSize.x, 0, (j - floorSize.y / 2) * floorTileSize.y);
                    ft.parent = floorHolder;
                    // Scaling to the tile size means a one-unit prefab fills exactly one cell.
                    ft.localScale = new Vector3(floorTileSize.x, 1, floorTileSize.y);

                    // This is null when the prefab lacks a FloorTile; ClearFloor skips such
                    // entries.
                    floorTiles.Add(ft.GetComponent<FloorTile>());
                }
            }
        }

        /// <summary> Clears the floor by destroying all floor tiles</summary>
        public void ClearFloor()
        {
            while (floorTiles.Count > 0)
            {
                FloorTile tile = floorTiles[0];
                floorTiles.RemoveAt(0);

                if (tile)
                {
                    // Unlike Destroy, this removes the tiles at once, so regenerating in the same
                    // frame never leaves two sets present.
                    DestroyImmediate(tile.gameObject);
                }
            }
        }

        public void StartLevel(int levelID, bool forceLevelStart = false)
        {
            // currentLevel starts at -1, so the first call always runs. Restarting the same level
            // requires forceLevelStart.
            if (currentLevel != levelID || forceLevelStart)
            {
                StateManager.inst.Reset(GameEntity.State.Order);

                currentLevel = levelID;
                currentWave = -1;

                if (levelHolder == null)
                {
                    levelHolder = new GameObject("LevelHolder").transform;
                    levelHolder.position = Vector3.zero;

                    if (enemyHolder != null)
                    {
                        Destroy(enemyHolder.gameObject);
                    }

                    if (projectileHolder != null)
                    {
                        Destroy(projectileHolder.gameObject);
                    }
                }

                if (enemyHolder == null)
                {
                    enemyHolder = new GameObject("EnemyHolder").transform;
                    enemyHolder.position = Vector3.zero;
                    enemyHolder.parent = levelHolder;
                }

                if (projectileHolder == null)
                {
                    projectileHolder = new GameObject("ProjectileHolder").transform;
                    projectileHolder.position = Vector3.zero;
                    projectileHolder.parent = levelHolder;
                }

                killCount = totalEnemyCount = remainingEnemyHP = totalEnemyHP = 0;

                /// <summary> Spawn level objects </summary>
                foreach (LevelObject lo in levels[currentLevel].levelObjects)
                {
                    Transform inst = Instantiate(lo.levelObjectPrefab);

                    inst.parent = levelHolder;
                    inst.position = lo.position;

                    // The type pattern alone can accept a Unity object that compares equal to
                    // null; the bool conversion filters it out.
                    if (inst.GetComponent<HealthSystem>() is HealthSystem hs && hs)
                    {
                        totalEnemyCount++;
                        totalEnemyHP += hs.maxHealth;
                    }

                    levelObjectInstances.Add(inst);
                }


                /// <summary> Preprocess Stats </summary>
                foreach (Wave w in levels[currentLevel].waves)
                {
                    // Counts every enemy of every wave up front without spawning, so the
                    // enemyCount and enemyHP progressions measure the whole level.
                    foreach (Pack p in w.packs)
                    {
                        int count = SpawnPack(p, false);

                        totalEnemyCount += count;
                        // The pack prefab must carry a HealthSystem on its root object.
                        totalEnemyHP += p.prefab.GetComponent<HealthSystem>().maxHealth * count;
                    }
                }

                remainingEnemyHP = totalEnemyHP;


                /// <summary> Spawn Wave </summary>
                currentWave++;
                SpawnNextWave();
            }
        }

        public void EndLevel(bool won)
        {
            Debug.Log("Level Ended! Won? " + won);

            // A time scale of 0 also freezes WaitForSeconds, so a pending wave coroutine stops
            // advancing.
            Time.timeScale = 0;
            PlayerEntity.inst.playerController.DisableInput();
            PlayerEntity.inst.DisableCollisions();

            // Handle Level Won/Lost
            IngameUIHandler.inst.LoadEndScreen(won);
        }

        public void ResetLevel()
        {
            // Stops pending wave coroutines first so none can spawn into the level being cleared.
            StopAllCoroutines();
            PlayerEntity.inst.ResetAll();
            while (enemyInstances.Count > 0)
            {
                // Entries are removed whether or not the object still exists.
                if (enemyInstances[0] != null && enemyInstances[0].gameObject != null)
                {
                    Destroy(enemyInstances[0].gameObject);
                }

                enemyInstances.RemoveAt(0);
            }

            while (enemyProjectiles.Count > 0)
            {
                if (enemyProjectiles[0] != null && enemyProjectiles[0].gameObject != null)
                {
                    Destroy(enemyProjectiles[0].gameObject);
                }

                enemyProjectiles.RemoveAt(0);
            }

            while (levelObjectInstances.Count > 0)
            {
                if (levelObjectInstances[0] != null && levelObjectInstances[0].gameObject != null)
                {
                    Destroy(levelObjectInstances[0].gameObject);
                }

                levelObjectInstances.RemoveAt(0);
            }

            PickUpManager.inst.Clear();

            StateManager.inst.Reset(GameEntity.State.Order);
            // Undoes the freeze applied by EndLevel.
            Time.timeScale = 1;
            PlayerEntity.inst.playerController.EnableInput();
            PlayerEntity.inst.EnableCollisions();

            enrageRunners = false;
            currentRunners = totalRunners = currentWaveEnemyCount = 0;
            // currentLevel and currentWave are kept, so a following StartLevel on the same level
            // needs forceLevelStart = true.
            killCount = totalEnemyCount = remainingEnemyHP = totalEnemyHP = 0;
        }

        public void SpawnNextWave()
        {
            // Past the last wave, a win is declared only when enemyInstances is empty; otherwise
            // nothing further is scheduled from here.
            if (currentWave >= levels[currentLevel].waves.Count)
            {
                if (enemyInstances.Count == 0)
                {
                    EndLevel(true);
                }

                return;
            }

            if (currentLevel == IngameUIHandler.inst.tutorialLevelIndex)
            {
                IngameUIHandler.inst.OpenTutorialDialogue(currentWave);
            }

            List<Pack> packs = levels[currentLevel].waves[currentWave].packs;

            totalRunners = currentRunners = 0;
            currentWaveEnemyCount = 0;
            enrageRunners = false;

            /// <summary> Spawn Enemies </summary>
            for (int j = 0; j < packs.Count; j++)
            {
                Pack p = packs[j];

                int count = SpawnPack(p);

                if (p.prefab.GetComponent<EnemyEntity>().GetType() == typeof(NoAttackEnemy))
                    totalRunners += count;

                currentWaveEnemyCount += count;
            }

            currentRunners = totalRunners;

            StartCoroutine(_SpawnNextWave());
        }

        /// <returns> How many enemies were spawned. </returns>
        public int SpawnPack(Pack pack, bool spawnEnemies = true, bool isAdds = false)
        {
            int original = pack.packSize;
            // Inside this method packSize is the last grid index, one less than the configured
            // size, and it is restored before returning. A configured size of 3 gives 2 here and a
            // 3 by 3 grid; sizes 0 and 1 both give a single cell.
            pack.packSize = Mathf.Max(0, pack.packSize - 1);

            /// <summary> Re-position wave's center "spawn point" </summary>
            Vector3 offset = new Vector3(-(pack.packSize * pack.enemySize.x) / 2 + pack.packOffset.x, 0.5f,
                                         15f + pack.packOffset.z);

            /// <summary> Determine rotation around y axis based on pack direction, and use it to position enemies </summary>
            Quaternion offsetRot = Quaternion.Euler(0, pack.direction * 45, 0);

            /// <summary> How many enemies to spawn = packSize^2 </summary>
            int count = (pack.packSize + 1) * (pack.packSize + 1);
            int enemyCount = 0;

            /// <summary> Spawn Enemy and set sets up enemy stuff. </summary>
            Transform SpawnEnemy(Vector3 position)
            {
                Transform enemy = Instantiate(pack.prefab);

                enemy.parent = enemyHolder;
                enemy.localPosition = offsetRot * (offset + position);
                // The extra 180 degrees turns each enemy to face back toward the origin along the
                // rotated axis.
                enemy.localRotation = offsetRot * Quaternion.Euler(0, 180, 0);

                EnemyEntity ee = enemy.GetComponentInChildren<EnemyEntity>();
                ee.isAdd = isAdds;
                ee.InitiateMovement(pack.movementPattern, pack.direction);
                // Scaling reads the static difficulty at spawn time, so a change only affects
                // enemies spawned afterwards.
                ee.ApplyDifficultyScaling(DifficultyToStatMultiplier(), DifficultyToSpeedMultiplier());

                enemyCount++;
                // Registering here lets the wave-clear wait and the enrage pass see this enemy.
                enemyInstances.Add(ee);

                return enemy;
            }

            switch (pack.spawningPattern)
            {
                case Pack.SpawningPattern.box:
                    for (int j = 0; j < count; j++)
                    {
                        Vector3 position = new Vector3((j % (pack.packSize + 1)) * pack.enemySize.x, 0,
                                                       j / (pack.packSize + 1) * pack.enemySize.z);

                        if (spawnEnemies)
                        {
                            SpawnEnemy(position);
                        }
                        else
                        {
                            // Counting-only mode must add exactly what SpawnEnemy would add, so
                            // the totals computed in StartLevel match what is actually spawned.
                            enemyCount++;
                        }
                    }
                    break;
                case Pack.SpawningPattern.rectangle:
                    for (int j = 0; j < count; j++)
                    {
                        int x = j % (pack.packSize + 1);
                        int z = j / (pack.packSize + 1);

                        // Keeps only border cells. A 3 by 3 grid gives 8 of 9.
                        if (x == 0 || x == pack.packSize ||
                            z == 0 || z == pack.packSize)
                        {
                            Vector3 position = new Vector3(x * pack.enemySize.x, 0,
                                                           z * pack.enemySize.z);

                            if (spawnEnemies)
                            {
                                SpawnEnemy(position);
                            }
                            else
                            {
                                enemyCount++;
                            }
                        }
                    }

                    break;
                case Pack.SpawningPattern.sphere:
                    Vector3 center = new Vector3(pack.enemySize.x * pack.packSize / 2, 0, pack.enemySize.z * pack.packSize / 2);
                    for (int j = 0; j < count; j++)
                    {
                        int x = j % (pack.packSize + 1);
                        int z = j / (pack.packSize + 1);

                        Vector3 position = new Vector3(x * pack.enemySize.x, 0, z * pack.enemySize.z);
                        // Keeps cells strictly closer than R to the centre. For a 3 by 3 grid with
                        // unit size, R is 1.25, so the four corners (about 1.41) drop out and 5
                        // cells remain.
                        float R = ((pack.packSize + .5f) / 2) * Mathf.Min(pack.enemySize.x, pack.enemySize.z);

                        if (Vector3.Distance(center, position) >= R)
                            continue;

                        if (spawnEnemies)
                        {
                            // Spawn Enemy
                            SpawnEnemy(position);
                        }
                        else
                        {
                            enemyCount++;
                        }
                    }
                    break;
                case Pack.SpawningPattern.circle:
                    center = new Vector3(pack.enemySize.x * pack.packSize / 2, 0, pack.enemySize.z * pack.packSize / 2);
                    for (int j = 0; j < count; j++)
                    {
                        int x = j % (pack.packSize + 1);
                        int z = j / (pack.packSize + 1);

                        Vector3 position = new Vector3(x * pack.enemySize.x, 0, z * pack.enemySize.z);
                        float R = (pack.packSize / 2f) * Mathf.Min(pack.enemySize.x, pack.enemySize.z);
                        float d = Vector3.Distance(center, position);
                        // The tolerance uses the full magnitude of enemySize, including its y
                        // component. With size (1,1,1) it is about 0.69. For a 3 by 3 grid R is 1,
                        // so the centre (off by 1) is dropped and the 8 outer cells are kept.
                        float epsilon = .4f * pack.enemySize.magnitude;

                        if (Mathf.Abs(d - R) > epsilon)
                            continue;

                        if (spawnEnemies)
                        {
                            // Spawn Enemy
                            SpawnEnemy(position);
                        }
                        else
                        {
                            enemyCount++;
                        }
                    }
                    break;
                case Pack.SpawningPattern.cross:
                    for (int j = 0; j < count; j++)
                    {
                        int x = j % (pack.packSize + 1);
                        int z = j / (pack.packSize + 1);

                        // Both diagonals, with a shared centre cell counted once. A 3 by 3 grid
                        // gives 5.
                        if (x == z || x == pack.packSize - z)
                        {
                            Vector3 position = new Vector3(x * pack.enemySize.x, 0,
                                                           z * pack.enemySize.z);

                            if (spawnEnemies)
                            {
                                SpawnEnemy(position);
                            }
                            else
                            {
                                enemyCount++;
                            }
                        }
                    }
                    break;
                case Pack.SpawningPattern.twolines:
                    int lines = 2;
                    // packSize / lines is integer division before the multiply. With packSize 4
                    // and size 1 the width is 2; with packSize 3 it is 1.
                    float width = pack.packSize / lines * pack.enemySize.x;
                    float depth = pack.packOffset.x;
                    // Rows run to the decremented packSize, two enemies per row. A configured size
                    // of 5 gives 8 enemies and a size of 1 gives none.
                    for (int j = 0; j < pack.packSize; j++)
                    {
                        Vector3 position = new Vector3(depth, 0, j * pack.enemySize.z);
                        position.x += width / 2;

                        for (int l = 0; l < lines; l++)
                        {
                            if (spawnEnemies)
                            {
                                // Spawn Enemy
                                SpawnEnemy(position + new Vector3(l * width, 0, 0));
                            }
                            else
                            {
                                enemyCount++;
                            }
                        }
                    }
                    break;
                default:
                    Debug.LogError("Spawning Pattern not implemented! No enemies will be spawned!");
                    break;
            }

            pack.packSize = original;
            return enemyCount;
        }

        public void EnemyDestroyed(EnemyEntity enemy)
        {
            // Adds are excluded from the wave and runner counters, so they never affect enraging.
            if (enemy.isAdd)
            {
                Debug.Log("[LevelManager]: " + enemy + " (add) destroyed!");

                if (enemyInstances.Contains(enemy))
                    enemyInstances.Remove(enemy);

                enemyInstances.RemoveAll(x => x == null);

                return;
            }

            Debug.Log("[LevelManager]: " + enemy + " destroyed!");

            currentWaveEnemyCount--;

            // The exact-type match means subclasses of NoAttackEnemy are not counted as runners.
            if (enemy.GetType() == typeof(NoAttackEnemy))
                currentRunners--;

            /// <summary> Handle enraging </summary>
            if (!enrageRunners && (float)currentRunners / totalRunners <= enrageThreshold &&
                                  currentRunners >= currentWaveEnemyCount && currentRunners > 0)
            {
                /// <summary> Enrage runners </summary>
                enrageRunners = true;

                if (enemyInstances.Count > 0)
                {
                    foreach (EnemyEntity ee in enemyInstances)
                    {
                        if (ee != null)
                        {
                            // Every listed enemy needs a MovementPatternMb on the same object as
                            // its EnemyEntity.
                            ee.GetComponent<MovementPatternMb>().Enrage();
                        }
                    }
                }

                Debug.Log("[LevelManager]: ENRAGED");
            }

            if (enemyInstances.Contains(enemy))
                enemyInstances.Remove(enemy);

            enemyInstances.RemoveAll(x => x == null);
        }

        IEnumerator _SpawnNextWave()
        {
            // Waits for the field to clear when the wave doesn't allow overlap, and always after
            // the last wave. Destroyed Unity objects compare equal to null, so polling every 0.25
            // s drops them until the list is empty.
            if (!levels[currentLevel].waves[currentWave].spawnIfNotClear || currentWave == levels[currentLevel].waves.Count - 1)
            {
                while (enemyInstances.Count > 0)
                {
                    for (int i = 0; i < enemyInstances.Count; i++)
                    {
                        if (enemyInstances[i] == null)
                        {
                            enemyInstances.RemoveAt(i);
                            i--;
                        }
                    }

                    yield return new WaitForSeconds(0.25f);
                }
            }

            currentWave++;

            // The delay is skipped after the last wave, so SpawnNextWave runs at once and ends the
            // level.
            if (currentWave < levels[currentLevel].waves.Count)
            {
                // A waveDelay of 0 means the level falls back to defaultWaveDelay.
                float delay = levels[currentLevel].waveDelay == 0 ? defaultWaveDelay : levels[currentLevel].waveDelay;
                yield return new WaitForSeconds(delay);
            }

            // Together with SpawnNextWave this forms a loop that advances one wave per pass until
            // the waves run out.
            SpawnNextWave();
        }


        #region Progression Counter Mode

        /// <summary> Determines how Level Progression is calculated </summary>
        public enum ProgressionCounterMode
        {
            wave, enemyCount, enemyHP
        }
        #endregion

    }

    /// <summary> Used for Delagates of State to communicate progression events </summary>
    public class StateEventArgs : System.EventArgs
    {
        /// <summary>
        /// All values are fixed at construction; the properties are read-only.
        /// </summary>
        public StateEventArgs(float stateProgress, float stateThreshold, float transitionProgress, float transitionThreshold)
        {
            StateProgress = stateProgress;
            StateThreshold = stateThreshold;
            TransitionProgress = transitionProgress;
            TransitionThreshold = transitionThreshold;
        }

        ///<summary> The State's current progress, as in 'Is it still in progress or did it finish?' </summary>
        public float StateProgress { get; }

        /// <summary> The State's max progress, as in 'Has it finished?' </summary>
        public float StateThreshold { get; }
        /// <summary> The Transition's current progress, as in 'Is it still in progress or did it finish?'.
        /// In this case countdown until the transition starts animating </summary>
        public float TransitionProgress { get; }

        /// <summary> The Transition's max progress, as in 'Has it finished?' </summary>
        public float TransitionThreshold { get; }
    }
}
