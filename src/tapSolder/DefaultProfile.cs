/*
 * Asset holding one GameData value, profileData, as the default profile.
 */
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "DefaultProfile", menuName = "Data/DefaultProfile")]
    public class DefaultProfile : ScriptableObject
    {
        public GameData profileData;
    }
}
