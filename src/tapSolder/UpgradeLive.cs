/*
 * Menu-creatable Upgrade subtype relying entirely on the base class.
 */
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "UpgradeLive", menuName = "Data/Upgrade/UpgradeLive")]
    public class UpgradeLive : Upgrade
    {
        
    }
}
