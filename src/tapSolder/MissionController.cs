/*
 * MonoBehaviour holding a MissionConfig reference, with Init and StartMission(idMission) entry
 * points.
 */
using UnityEngine;

namespace tapSolder
{
    public class MissionController : MonoBehaviour
    {
        [SerializeField] private MissionConfig missionConfig;
        
        public void Init()
        {
        }
        public void StartMission(int idMission)
        {
        }
    }
}
