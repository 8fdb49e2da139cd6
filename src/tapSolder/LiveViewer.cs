/*
 * Mirrors the player's Live value on a slider. OnLiveChange sets a new target and UpdateLivesInfo
 * moves toward it and redraws. The owner calls Init before either of them and OnDestroy to
 * unregister.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tapSolder
{
    [System.Serializable]
    public class LiveViewer : ILiveListener
    {
        [SerializeField]
        private Slider liveSlider;

        private SmoothFloatChanger smoothFloatChanger = new();

        public void Init()
        {
            // The changer is seeded before UpdateView, which reads CurValue.
            smoothFloatChanger.Init(Singleton<TapSolderGame>.Instance.ControllerPlayer.Live);
            UpdateView();

            Singleton<TapSolderGame>.Instance.ControllerPlayer.AddLiveListener(this);
        }

        public void OnDestroy()
        {
            Singleton<TapSolderGame>.Instance.ControllerPlayer.RemoveLiveListener(this);
        }

        public void OnLiveChange(float newLive, float oldLive)
        {
            smoothFloatChanger.SetNewValue(newLive);
        }

        public void UpdateLivesInfo()
        {
            var isChanger = smoothFloatChanger.UpdateValue();
            if (isChanger)
            {
                UpdateView();
            }
        }

        private void UpdateView()
        {
            // The slider shows the fraction of MaxLive: a Live of 30 against 100 fills it to 0.3.
            var valueSlider = (float)smoothFloatChanger.CurValue / Singleton<TapSolderGame>.Instance.ControllerPlayer.MaxLive;

            if (liveSlider != null)
            {
                liveSlider.value = valueSlider;
            }
        }
    }
}
