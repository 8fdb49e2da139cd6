/*
 * Asset listing the store products the game offers, as PurchaseInfo entries.
 */
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "PurchaseConfig", menuName = "Data/PurchaseConfig")]
    public class PurchaseConfig : ScriptableObject
    {
        public PurchaseInfo[] purchases;
    }
}
