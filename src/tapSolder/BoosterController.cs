/*
 * Tracks a reload timer for each booster in a config and reports readiness and fill progress to
 * registered listeners. Init snapshots the target positions and builds one BoosterTimer per
 * configured booster through UpdateBoosters. Unity's per-frame Update then advances each timer and
 * pushes its fill value to every listener. When a timer finishes or is forced ready, it calls back
 * CanActivate, which notifies the listeners. UseBooster activates a booster and restarts its
 * timer, so Init must run before UseBooster or UpdateBooster, because boosterTimers stays null
 * until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace tapSolder
{
    public class BoosterController : MonoBehaviour
    {
        // Private
        private BoosterConfig boosterConfig;
        private List<IActivateBoosterListener> BoosterListeners = new List<IActivateBoosterListener>();

        // SerializeField
        [SerializeField] private List<Transform> spawnAirMissileList;
        [SerializeField] private List<Transform> targetAirMissleList;
        /// <summary>
        /// Holds world positions copied once in Init, so later movement of the target transforms is
        /// not reflected here.
        /// </summary>
        private List<Vector3> targetPostionList;
        private List<BoosterTimer> boosterTimers;

        //Getter Setter
        public List<Transform> SpawnAirMissileList { get => spawnAirMissileList; }
        public List<Vector3> TargetPositionList { get => targetPostionList; }

        /// <summary>
        /// Must run before UseBooster, UpdateBooster and DeactivateBooster, which dereference
        /// boosterTimers, the config and the Find result without null checks.
        /// </summary>
        public void Init(BoosterConfig boosterConfig)
        {
            this.boosterConfig = boosterConfig;

            targetPostionList = new List<Vector3>();
            foreach (Transform t in targetAirMissleList)
            {
                targetPostionList.Add(t.position);
            }

            UpdateBoosters();
        }

        public void CanActivate(TypeBoosterEnum typeBooster)
        {
            if(BoosterListeners.Count > 0)
            {
                BoosterListeners.ForEach(curListener => 
                {
                    curListener.OnCanActivate(typeBooster);
                });
            }
        }

        /// <summary>
        /// Listeners receive every timer's fill value on every frame, even after that timer has
        /// stopped. A stopped timer keeps reporting its last value.
        /// </summary>
        private void Update()
        {
            if(boosterTimers != null)
            {
                foreach (var booster in boosterTimers)
                {
                    booster.Update();
                    if (BoosterListeners.Count > 0)
                    {
                        BoosterListeners.ForEach(curListener =>
                        {
                            curListener.UpdateFilling(booster.TypeBooster,booster.ValueCanActivity);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Adding a listener that is already registered does nothing, so it is never notified
        /// twice.
        /// </summary>
        public void AddListener(IActivateBoosterListener listener)
        {
            if (!BoosterListeners.Contains(listener))
            {
                BoosterListeners.Add(listener);
            }
        }

        public void RemoveListener(IActivateBoosterListener listener)
        {
            BoosterListeners.Remove(listener);
        }

        public Booster GetBooster(TypeBoosterEnum typeBooster)
        {
            if(boosterConfig != null)
            {
                return boosterConfig.GetBooster(typeBooster);
            }
            return null;
        }

        /// <summary>
        /// Replaces the reload length and marks the booster ready at once, through
        /// BoosterTimer.UpdateTime.
        /// </summary>
        public void UpdateBooster(TypeBoosterEnum typeBooster, float newTimer)
        {
            boosterTimers.Find(timer => timer.TypeBooster == typeBooster).UpdateTime(newTimer);
        }

        public void UseBooster(TypeBoosterEnum typeBooster)
        {
            GetBooster(typeBooster).Activate();
            // Restarts the cooldown from zero with the same needTime and sets it running again.
            boosterTimers.Find(timer => timer.TypeBooster == typeBooster).ResetTimer();            
        }

        public void DeactivateBooster(TypeBoosterEnum typeBooster)
        {
            GetBooster(typeBooster).Deactivate();
        }

        /// <summary>
        /// Forces every timer into the ready state, which fires CanActivate once per booster.
        /// </summary>
        public void SetActiveBoosters()
        {
            if (boosterTimers == null) return;
            foreach (var booster in boosterTimers)
            {
                booster.Activate();
            }
        }

        /// <summary>
        /// Each reload time is the config reload minus the upgrade value for the current booster
        /// upgrade level, clamped to at least 0. For example, a reload of 10 with an upgrade value
        /// of 3 gives 7 seconds. An upgrade value of 12 gives -2, which is clamped to 0.
        /// </summary>
        public void UpdateBoosters()
        {
            if(boosterTimers != null)
            {
                boosterTimers.Clear();
            }

            // The new timers start at 0 and are running, so any cooldown progress made before this
            // call is lost.
            boosterTimers = new List<BoosterTimer>();

            foreach (var booster in boosterConfig.BoosterList)
            {
                float timeNormal = booster.TimeReload - Singleton<UpgradeManager>.Instance.GetValueUpgrade(TypeUpgradeEnum.Booster, Singleton<DataManager>.Instance.GetCurrentUpgradeData.levelUpgradeBooster);
                timeNormal = Mathf.Clamp(timeNormal, 0, float.MaxValue);
                boosterTimers.Add(new BoosterTimer(booster.TypeBooster, timeNormal, 0, CanActivate));
            }
        }
    }

    /// <summary>
    /// Counts one booster's cooldown and reports completion through the callback given at
    /// construction.
    /// </summary>
    [Serializable]
    public class BoosterTimer
    {
        public TypeBoosterEnum TypeBooster;
        private float needTime;
        private float currentTime;
        private readonly Action<TypeBoosterEnum> canActivateAction;
        private bool runTimer;
        private float valueCanActivity;
        public float ValueCanActivity { get => valueCanActivity; }

        public BoosterTimer(TypeBoosterEnum typeBooster, float needTime, float currentTime, Action<TypeBoosterEnum> canActivate)
        {
            this.TypeBooster = typeBooster;
            this.needTime = needTime;
            this.currentTime = currentTime;
            this.canActivateAction += canActivate;
            this.runTimer = true;
        }

        public void ResetTimer()
        {
            currentTime = 0;
            runTimer = true;
        }

        public void Activate()
        {
            valueCanActivity = 1;
            canActivateAction?.Invoke(TypeBooster);
            runTimer = false;
        }

        public void Update()
        {
            if (!runTimer)
                return;
            currentTime += Time.deltaTime;
            // Fill is the fraction of elapsed time. With needTime 5, a frame reaching 5.02 reports
            // 1.004, so the final value can slightly exceed 1. With needTime 0 the division gives
            // infinity, and the timer stops on its first frame.
            valueCanActivity = currentTime / needTime;
            if (currentTime > needTime)
            {
                canActivateAction?.Invoke(TypeBooster);
                runTimer = false;
            }
        }

        /// <summary>
        /// Stops the timer and leaves currentTime as it is. The new needTime only takes effect
        /// after a later ResetTimer.
        /// </summary>
        public void UpdateTime(float newTime)
        {
            runTimer = false;
            needTime = newTime;
            valueCanActivity = 1;
            canActivateAction?.Invoke(TypeBooster);
        }
    }
}
