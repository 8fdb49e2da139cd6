/*
 * Menu-creatable Upgrade subtype with no members of its own.
 */
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "UpgradeGun", menuName = "Data/Upgrade/UpgradeGun")]
    public class UpgradeGun : Upgrade
    {
       
    }
}
