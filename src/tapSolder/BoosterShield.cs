/*
 * Shield booster whose Activate and Deactivate call the player controller's ActivateShield and
 * DeactivateShield on the game singleton.
 */
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "BoosterShield", menuName = "Data/Booster/BoosterShield")]
    public class BoosterShield : Booster
    {
        public override void Activate()
        {
            Singleton<TapSolderGame>.Instance.ControllerPlayer.ActivateShield();
        }

        public override void Deactivate()
        {
            Singleton<TapSolderGame>.Instance.ControllerPlayer.DeactivateShield();
        }
    }
}
