/*
 * ScriptableObject asset type, created from the Data/MissionConfig menu, declaring no fields.
 */
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "MissionConfig", menuName = "Data/MissionConfig")]
    public class MissionConfig : ScriptableObject
    {
    }
}
