/*
 * Menu-creatable Upgrade subtype that adds nothing to the base class.
 */
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "UpgradeBooster", menuName = "Data/Upgrade/UpgradeBooster")]
    public class UpgradeBooster : Upgrade
    {         

    }
}
