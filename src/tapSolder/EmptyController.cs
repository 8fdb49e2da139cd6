/*
 * Spawns pooled enemies at direction-specific spawn points, tracks the live ones in emptyList, and
 * returns them to the pool on removal. Init must run first, because it supplies the table of enemy
 * prefabs and resets the list. Spawn picks the prefab by type and by whether the direction is an
 * upper one. It then hands the per-level stats from LevelEmpty, the player transform and the
 * point's MaxPointTransform to Empty.Init.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace tapSolder
{
    public class EmptyController : MonoBehaviour
    {
        [SerializeField] private List<SpawnPointEmpty> spawnPointList;
        [SerializeField] private List<Empty> emptyList;

        private DefaultSettingEmpty defaultSettingEmpty;

        public List<Empty> EmptyList => emptyList;

        public void Init(DefaultSettingEmpty defaultSettingEmpty)
        {
            this.defaultSettingEmpty = defaultSettingEmpty;
            
            // Starts empty, replacing any list assigned in the inspector.
            emptyList = new List<Empty>();
        }
        public void ResumeAnimation()
        {
            foreach(var empty in emptyList)
            {
                empty.ResumeEmpty();
            }
        }
        public void Spawn(DirectionPointEnum partScDirectionSpawn, TypeEmptyEnum typeEmpty, LevelEmpty InfoEmpty)
        {
            // Needs a spawn point for the direction and a matching enemy entry; if either is
            // missing, the null result is dereferenced below and throws NullReferenceException.
            SpawnPointEmpty point = spawnPointList.FirstOrDefault(p => p.DirectionPoint ==  partScDirectionSpawn);
            EmptyInfo searchEmpty = null;
            List<EmptyInfo> NeedTypeEmpty = defaultSettingEmpty.EnemyInfoList.FindAll(em => em.TypeEmpty == typeEmpty);
            // Upper directions take the first flying enemy of the requested type, other directions
            // the first non-flying one. Stats come from InfoEmpty, chosen by the same type.
            if(partScDirectionSpawn == DirectionPointEnum.LeftUp || partScDirectionSpawn == DirectionPointEnum.RightUp)
            {
                searchEmpty = NeedTypeEmpty.FirstOrDefault(em => em.CanFly);
            }
            else
            {
                searchEmpty = NeedTypeEmpty.FirstOrDefault(em => !em.CanFly);
            }

            Empty empty = TapSolderGame.Instance.Pool.InstantiateFromPool(searchEmpty.EmptyPrefab.gameObject, point.SpawnTransform.position, Quaternion.identity, PoolType.Empty).GetComponent<Empty>();
            // Debug builds only: logs when the pooled object did not end up at the requested spawn
            // position.
            if(Debug.isDebugBuild)
            {
                if(point.SpawnTransform.position != empty.transform.position)
                {
                    Debug.LogError("emptyObj " + empty.name + " " + point.SpawnTransform.position + " " + empty.transform.position);
                }
            }
            // Stats pass through the Calculate methods, which return the LevelEmpty values
            // unchanged.
            empty.Init(partScDirectionSpawn, searchEmpty.TypeEmpty, CalculateLive(InfoEmpty), CalculateSpeedAttack(InfoEmpty), InfoEmpty.DistanceAttack, CalculateSpeed(InfoEmpty), CalculateDelayAttack(InfoEmpty), CalculateDamage(InfoEmpty), CalculateRewardKill(InfoEmpty), TapSolderGame.Instance.ControllerPlayer.PlayerTransform, point.MaxPointTransform);
            emptyList.Add(empty);
        }

        private int CalculateRewardKill(LevelEmpty infoEmpty)
        {
            return infoEmpty.RewardKill;
        }
        public float CalculateLive(LevelEmpty empty)
        {
            return empty.Live;
        }
        public float CalculateDamage(LevelEmpty empty)
        {
            return empty.Damage;
        }
        public float CalculateSpeedAttack(LevelEmpty empty)
        {
            return empty.SpeedAttack;
        }
        public float CalculateSpeed(LevelEmpty empty)
        {
            return empty.Speed;
        }
        public float CalculateDelayAttack(LevelEmpty empty)
        {
            return empty.DelayAttack;
        }

        /// <summary>
        /// Removed from tracking before going back to the pool, so ResumeAnimation and ClearEmpty
        /// no longer touch it.
        /// </summary>
        public void DestroyEmpty(Empty empty)
        {
            emptyList.Remove(empty);
            TapSolderGame.Instance.Pool.DestroyFromPool(empty.gameObject);
        }
        public void ClearEmpty()
        {
            // The list is cleared after the loop, because removing inside the foreach would throw.
            foreach (var curEnemy in EmptyList)
            {
                TapSolderGame.Instance.Pool.DestroyFromPool(curEnemy.gameObject);
            }
            EmptyList.Clear();
        }
    }

    /// <summary>
    /// Pairs a direction with the place where enemies appear and the MaxPointTransform handed to
    /// each enemy spawned there.
    /// </summary>
    [System.Serializable]
    public class SpawnPointEmpty
    {
        public DirectionPointEnum DirectionPoint;
        public Transform SpawnTransform;
        public Transform MaxPointTransform;
    }
}
