/*
 * Holds the game's controllers and configs, initialises them once, starts or resumes a level,
 * counts kills and gold, and ends the level. StartGame runs InitGame on first use, shows the game
 * screen and resets the player. It then starts the saved level fresh or, when the end screen set
 * IsResume, restarts it with the kill count kept. KillEmpty advances the count and finishes the
 * level when the target is reached. LevelFinish moves the state to EndGame once and hands the
 * outcome to the end screen. Level listeners are notified on start and on each kill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace tapSolder
{
    public class TapSolderGame : Singleton<TapSolderGame>, IGame
    {
        [Header("Контроллеры")]

        [SerializeField]
        private PlayerController controllerPlayer;

        [SerializeField]
        private EmptyController emptyController;

        [SerializeField]
        private BoosterController boosterController;

        [SerializeField]
        private ObjectsPool objectsPool;

        [SerializeField]
        private LevelController levelController;

        [Header("Конфиги")]

        [SerializeField]
        private DefaultSettingPlayer defaultSettingPlayer;

        [SerializeField]
        private BoosterConfig boosterConfig;

        [SerializeField]
        private DefaultSettingEmpty defaultSettingEmpty;

        [SerializeField]
        private AttackScenarioConfig attackScenario;

        [SerializeField]
        private LevelConfig levelConfig;

        /// <summary>
        /// Set by the end screen after a rewarded video. StartGame consumes it once and clears it.
        /// </summary>
        public bool IsResume;

        /// <summary>
        /// Нужно ли отображать доп. информацию о параметрах объекта
        /// </summary>
        private bool isNeedDisplayInfo;
        /// <summary>
        /// AddLevelListener skips duplicates, and notifications run in registration order.
        /// </summary>
        private List<ICompleteLevelListener> levelListeners = new List<ICompleteLevelListener>();
        private int countNeedKill;
        private int countKillEmpty;
        private int countGetGold;
        /// <summary>
        /// Lets StartGame call InitGame only on the first start, so the pool and controllers are
        /// not re-initialised on restarts.
        /// </summary>
        private bool isInit;
        /// <summary>
        /// Mirrors ScreenEndGame.needAds, which writes it after each countdown.
        /// </summary>
        public bool needAds;

        public PlayerController ControllerPlayer => controllerPlayer;

        public EmptyController ControllerEmpty => emptyController;

        public BoosterController ControllerBooster => boosterController;

        public LevelController ControllerLevel => levelController;

        public ObjectsPool Pool => objectsPool;

        public int CountNeedKill => countNeedKill;

        public int CountKillEmpty => countKillEmpty;

        public int CountGetGold => countGetGold;

        public void AddLevelListener(ICompleteLevelListener listener)
        {
            if (!levelListeners.Contains(listener))
            {
                levelListeners.Add(listener);
            }
        }

        public void RemoveLevelListener(ICompleteLevelListener listener)
        {
            levelListeners.Remove(listener);
        }

        private void Start()
        {
        }

        /// <summary>
        /// Инициализация игровой сцены
        /// </summary>
        public void InitGame()
        {
            objectsPool.Init();
            boosterController.Init(boosterConfig);
            emptyController.Init(defaultSettingEmpty);
            levelController.Init(levelConfig, attackScenario);
            isInit = true;
        }

        /// <summary>
        /// Старт отображения
        /// </summary>
        public void StartGame()
        {
            if (!isInit)
            {
                InitGame();
            }

            GUIController.Instance.ShowScreen<ScreenGame>();
            controllerPlayer.Init(defaultSettingPlayer);
            // A fresh start zeroes the kill and gold counts and passes -1 as the second argument.
            // A resume keeps the counts and passes the kills already made.
            if (!IsResume)
            {
                countKillEmpty = 0;
                countGetGold = 0;
                levelController.StartLevel(DataManager.Instance.GetCurrentData.PlayerData.lastLevel, -1);
            }

            else
            {
                IsResume = false;
                levelController.StartLevel(DataManager.Instance.GetCurrentData.PlayerData.lastLevel, countKillEmpty);
            }
            // Read after StartLevel, since the target comes from the level just started.
            countNeedKill = levelController.GetNeedKillEmpty();
            ControllerBooster.SetActiveBoosters();
            if (levelListeners.Count > 0)
            {
                // Listeners get the current kill count and one less. For example, they get 0 and
                // -1 on a fresh start, or 7 and 6 when resuming after 7 kills.
                levelListeners.ForEach(curListener => curListener.OnCompleteLevel(countKillEmpty, countKillEmpty - 1));
            }
            // The OnGUI overlay is drawn only when GameManager is in debug mode.
            isNeedDisplayInfo = GameManager.Instance.IsDebug;
        }

        private void OnGUI()
        {
            if(GameManager.Instance.CurrentStateGame != StateGameEnum.Game || !isNeedDisplayInfo)
            {
                return;
            }

            // The shown reload time is the booster's base reload minus the booster upgrade value
            // for the saved level, clamped at zero. For example, base 10 with upgrade 3 shows 7,
            // while upgrade 12 shows 0.
            float timeReloadShileld = Singleton<TapSolderGame>.Instance.ControllerBooster.GetBooster(TypeBoosterEnum.Shield).TimeReload -
                Singleton<UpgradeManager>.Instance.GetValueUpgrade(TypeUpgradeEnum.Booster, Singleton<DataManager>.Instance.GetCurrentUpgradeData.levelUpgradeBooster);
            timeReloadShileld = Mathf.Clamp(timeReloadShileld, 0, float.MaxValue);

            float timeReloadFlyAttack = Singleton<TapSolderGame>.Instance.ControllerBooster.GetBooster(TypeBoosterEnum.FlyAttack).TimeReload - 
                Singleton<UpgradeManager>.Instance.GetValueUpgrade(TypeUpgradeEnum.Booster, Singleton<DataManager>.Instance.GetCurrentUpgradeData.levelUpgradeBooster);
            timeReloadFlyAttack = Mathf.Clamp(timeReloadFlyAttack, 0, float.MaxValue);

            // Placeholders are indexed out of display order: {8} is money, and {9}/{10} are kills
            // made over kills needed.
            string msg = string.Format(" Текущие жизни: {0} \n Максимальные жизни: {1} \n Скорость стрельбы: {2} \n Скорость востановления щита: {3} \n Скорость востановления ракет: {4} \n Количество денег {8} \n Уровень апгрейда (жизни): {5} \n Уровень апгрейда (оружие): {6}\n Уровень апгрейда (бустеры): {7}\n Прохождение: {9}/{10}",
                controllerPlayer.Live, controllerPlayer.MaxLive, controllerPlayer.TimeBetweenFires, timeReloadShileld, timeReloadFlyAttack, DataManager.Instance.GetCurrentUpgradeData.levelUpgradeLive, DataManager.Instance.GetCurrentUpgradeData.levelUpgradeWeapon, DataManager.Instance.GetCurrentUpgradeData.levelUpgradeBooster, DataManager.Instance.Money, countKillEmpty, countNeedKill);
            GUIStyle style = new GUIStyle(GUI.skin.window);
            style.fontSize = 25;
            style.normal.textColor = Color.cyan;
            GUI.TextArea(new Rect(10, 50, 450, 320), msg, style);
        }

        /// <summary>
        /// Уничтожить пустышку
        /// </summary>
        /// <param name="countGold">Колличество получение голды</param>
        public void KillEmpty(int countGold = 0)
        {
            // Gold is added before the kill is counted. Listeners then see the new count and the
            // previous one, for example 5 and 4.
            countGetGold += countGold;
            countKillEmpty++;
            if (levelListeners.Count > 0)
            {
                levelListeners.ForEach(curListener => curListener.OnCompleteChange(countKillEmpty, countKillEmpty - 1));
            }
            // With a target of 10, the tenth kill finishes the level. Because of >=, a target of 0
            // or less finishes on the first kill.
            if (countKillEmpty >= countNeedKill)
            {
                LevelFinish(true);
            }
        }

        /// <summary>
        /// Финиш миссии
        /// </summary>
        public void LevelFinish(bool isSuccess)
        {
            // The EndGame check makes repeated calls, such as a kill arriving after the level
            // ended, finish the level only once.
            if(GameManager.Instance.CurrentStateGame == StateGameEnum.EndGame)
            {
                return;
            }

            GameManager.Instance.CurrentStateGame = StateGameEnum.EndGame;
            ControllerLevel.FinishLevel(isSuccess);
            var screenEnd = GUIController.Instance.FoundScreen<ScreenEndGame>();
            screenEnd.SetEndMission(isSuccess);

            // The game screen animates its panels out before showing the end screen, which
            // SetEndMission has already prepared.
            GUIController.Instance.FoundScreen<ScreenGame>().OpenNewScreen(screenEnd);
        }
    }
}
