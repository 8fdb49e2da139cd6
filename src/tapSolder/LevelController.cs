/*
 * Runs a level by picking its LevelInfo from LevelConfig, or by building a harder one past the
 * last configured level, and then spawning enemies in a coroutine. After a 3-2-1 countdown on
 * ScreenGame, the coroutine keeps drawing a random allowed attack scenario and spawns its parts
 * through EmptyController until the needed count is reached. FinishLevel records success in
 * DataManager and stops the spawning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace tapSolder
{
    public class LevelController : MonoBehaviour
    {
        [SerializeField] private float timeDelaySpawn = 0.5f;

        private LevelConfig levelConfig;
        private AttackScenarioConfig attackScenario;
        private AttackScenario currentScenario;
        private LevelInfo currentLevel;
        private int currentNumberLvl;

        private Coroutine spawnCoroutine;

        public int GetNeedKillEmpty()
        {
            return currentLevel.countEmpty;
        }

        public void Init(LevelConfig levelConfig, AttackScenarioConfig attackScenario)
        {
            this.levelConfig = levelConfig;
            this.attackScenario = attackScenario;
        }

        public void StartLevel(int numberLvl, int countKillEmpty = -1)
        {
            // Stored one above the passed number; this value indexes LevelInfoList and is the
            // number FinishLevel records.
            currentNumberLvl = numberLvl + 1;
            if(currentNumberLvl >= levelConfig.LevelInfoList.Length)
            {
                // A separate LevelInfo, so the extra enemies are not added to the config entry.
                currentLevel = new LevelInfo();
                LevelInfo maxCompliteLevel = levelConfig.LevelInfoList[levelConfig.LevelInfoList.Length - 1];
                currentLevel.numberLvl = maxCompliteLevel.numberLvl;
                currentLevel.countEmpty = maxCompliteLevel.countEmpty;
                currentLevel.Scenarios = maxCompliteLevel.Scenarios;
                currentLevel.LevelEmpties = maxCompliteLevel.LevelEmpties;
                // Random.Range with ints excludes the upper bound, so each step adds 3 or 4. With
                // 10 configured levels and numberLvl 11, currentNumberLvl 12 gives 3 steps, which
                // is 9 to 12 extra enemies on top of the last level's count.
                currentLevel.countEmpty += (currentNumberLvl - levelConfig.LevelInfoList.Length + 1) * Random.Range(3, 5);
            }
            else
            {
                currentLevel = levelConfig.LevelInfoList[currentNumberLvl];
            }
            
            // -1 means a fresh start; otherwise only the remainder spawns, so 20 needed with 8
            // killed gives 12.
            spawnCoroutine = StartCoroutine(StartSpawn(countKillEmpty != -1 ? currentLevel.countEmpty - countKillEmpty : currentLevel.countEmpty));
        }

        private IEnumerator StartSpawn(int countNeedEmpty)
        {
            yield return null;
            // Collects every config scenario whose Scenario appears in the level's list, so a
            // value listed twice is drawn twice as often. At least one match is needed, or the
            // indexing below fails.
            List<AttackScenario> accessScenerios = (from attackScenario in this.attackScenario.AttackScenarios
                         from canUseScenario in currentLevel.Scenarios
                         where attackScenario.Scenario == canUseScenario
                         select attackScenario).ToList();

            ScreenGame screenGame = Singleton<GUIController>.Instance.FoundScreen<ScreenGame>();
            screenGame.ShowCounter("3");
            yield return new WaitForSeconds(0.82f);
            screenGame.ShowCounter("2");
            yield return new WaitForSeconds(0.82f);
            screenGame.ShowCounter("1");
            yield return new WaitForSeconds(0.82f);
            screenGame.ShowCounter(null);

            while (countNeedEmpty > 0)
            {
                int rndScenario = Random.Range(0, accessScenerios.Count);
                currentScenario = accessScenerios[rndScenario];
                foreach (var partSc in currentScenario.AttackParts)
                {
                    // Stops in the middle of a scenario once the count is reached.
                    if (countNeedEmpty <= 0)
                        break;

                    yield return new WaitForSeconds(timeDelaySpawn);

                    TapSolderGame.Instance.ControllerEmpty.Spawn(partSc.DirectionSpawn, partSc.TypeEmpty, currentLevel.GetInfoEmpty(partSc.TypeEmpty));
                    countNeedEmpty--;
                }
            }
        }

        public void FinishLevel(bool isSuccess)
        {
            if(isSuccess)
            {
                Singleton<DataManager>.Instance.CompliteLevel(currentNumberLvl);
            }
            // Requires StartLevel to have run first, since it stops the coroutine stored there.
            StopCoroutine(spawnCoroutine);
        }
    }
}
