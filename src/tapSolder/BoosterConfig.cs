/*
 * Asset listing booster assets. GetBooster returns the first booster whose TypeBooster matches, or
 * null when none does, so callers must handle a missing type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "BoosterConfig", menuName = "Data/BoosterConfig")]
    public class BoosterConfig : ScriptableObject
    {
        public List<Booster> BoosterList;

        public Booster GetBooster(TypeBoosterEnum typeBooster)
        {
            var index = BoosterList.FindIndex(boos => boos.TypeBooster == typeBooster);

            if (index == -1)
            {
                return null;
            }

            return BoosterList[index];
        }
    }
}
