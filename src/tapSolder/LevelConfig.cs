/*
 * Asset holding the LevelInfo array, created from the Data/LevelConfig menu.
 */
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "LevelConfig", menuName = "Data/LevelConfig")]
    public class LevelConfig : ScriptableObject
    {
        public LevelInfo[] LevelInfoList;
    }
}
