/*
 * Holds the Upgrade assets and finds one by TypeUpgrade, returning the first match, or null when
 * none matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "UpgradeConfig", menuName = "Data/UpgradeConfig")]
    public class UpgradeConfig : ScriptableObject
    {
        public List<Upgrade> UpgradeList;
        public Upgrade GetUpgrade(TypeUpgradeEnum typeUpgrade)
        {
            int indUpgrade = UpgradeList.FindIndex(up => up.TypeUpgrade == typeUpgrade);

            if (indUpgrade == -1)
            {
                return null;
            }
            return UpgradeList[indUpgrade];
        }
    }
}
