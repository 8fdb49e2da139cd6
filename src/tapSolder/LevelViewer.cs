/*
 * Shows level progress as a slider and two level-number labels, with progress values passed
 * through a SmoothFloatChanger. It is a plain serializable class, so its owner must call Init
 * once, UpdateInfo repeatedly and OnDestroy at teardown. TapSolderGame's listener callbacks only
 * set a new target, and UpdateInfo moves toward it and redraws.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace tapSolder
{
    [System.Serializable]
    public class LevelViewer : ICompleteLevelListener
    {
        [SerializeField]
        private Slider levelCompleteSlider;

        [SerializeField]
        private TextMeshProUGUI currentLvlText;

        [SerializeField]
        private TextMeshProUGUI nextLvlText;

        private SmoothFloatChanger smoothFloatChanger = new();

        public void Init()
        {
            // The changer is seeded before UpdateView, which reads CurValue.
            smoothFloatChanger.Init(Singleton<TapSolderGame>.Instance.CountKillEmpty);

            // The labels show lastLevel plus 2 and plus 3, so a lastLevel of 0 reads "2" and "3".
            currentLvlText.text = (Singleton<DataManager>.Instance.GetCurrentData.PlayerData.lastLevel + 2).ToString();
            nextLvlText.text = (Singleton<DataManager>.Instance.GetCurrentData.PlayerData.lastLevel + 3).ToString();

            UpdateView();

            Singleton<TapSolderGame>.Instance.AddLevelListener(this);
        }

        public void OnDestroy()
        {
            Singleton<TapSolderGame>.Instance.RemoveLevelListener(this);
        }

        public void UpdateInfo()
        {
            // The slider is redrawn only when the changer reports that its value moved.
            var isChanger = smoothFloatChanger.UpdateValue(1f);
            if (isChanger)
            {
                UpdateView();
            }
        }

        private void UpdateView()
        {
            // The float cast keeps this division fractional: a value of 5 against a CountNeedKill
            // of 20 gives 0.25.
            var valueSlider = (float)smoothFloatChanger.CurValue / Singleton<TapSolderGame>.Instance.CountNeedKill;

            if (levelCompleteSlider != null)
            {
                levelCompleteSlider.value = valueSlider;
            }
        }

        public void OnCompleteChange(int newComplete, int oldComplete)
        {
            smoothFloatChanger.SetNewValue(newComplete);
        }

        public void OnCompleteLevel(int newComplete, int oldComplete)
        {
            smoothFloatChanger.SetNewValue(newComplete);

            // Both labels are read again from saved data, so they show whatever lastLevel holds
            // when this callback runs.
            currentLvlText.text = (Singleton<DataManager>.Instance.GetCurrentData.PlayerData.lastLevel + 2).ToString();
            nextLvlText.text = (Singleton<DataManager>.Instance.GetCurrentData.PlayerData.lastLevel + 3).ToString();
        }
    }
}
