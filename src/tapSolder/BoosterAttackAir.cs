/*
 * Air-attack booster. When its missile prefab is set, it shuffles the booster controller's target
 * positions and launches one pooled missile at each, starting from a random air spawn point.
 */
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "BoosterAttackAir", menuName = "Data/Booster/BoosterAttackAir")]
    public class BoosterAttackAir : Booster
    {
        public Missile MissilePrefab;

        public override void Activate()
        {
            if (MissilePrefab == null) { return; }

            var controllerBooster = Singleton<TapSolderGame>.Instance.ControllerBooster;
            Utility.Shuffle(controllerBooster.TargetPositionList);

            foreach (var targetPos in controllerBooster.TargetPositionList)
            {
                // Range with int bounds excludes the maximum, giving 0 to Count-1; several
                // missiles may share a spawn point.
                var missilePos = UnityEngine.Random.Range(0, controllerBooster.SpawnAirMissileList.Count);
                Singleton<TapSolderGame>.Instance.Pool.InstantiateFromPool(MissilePrefab.gameObject, controllerBooster.SpawnAirMissileList[missilePos].position, Quaternion.identity, PoolType.Missile)
                    .GetComponent<Missile>().Init(targetPos);
            }
        }
    }
}
