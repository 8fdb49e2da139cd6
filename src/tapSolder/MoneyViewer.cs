/*
 * Shows the player's money as formatted text, passed through a SmoothInt64Changer. DataManager
 * calls OnMoneyChange, which sets a new target, and the owner's repeated UpdateMoney calls move
 * toward that target and rewrite the label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace tapSolder
{
    [System.Serializable]
    public class MoneyViewer : IMoneyListener
    {
        [SerializeField]
        private TextMeshProUGUI moneyText;

        private SmoothInt64Changer smoothIntChanger = new();

        public void Init()
        {
            smoothIntChanger.Init(Singleton<DataManager>.Instance.Money);

            // The label is optional; without one, the viewer still tracks the value and registers
            // as a listener.
            if (moneyText != null)
            {
                moneyText.text = StringParser.GetMoneyStringFormat(smoothIntChanger.CurValue);
            }

            Singleton<DataManager>.Instance.AddMoneyListener(this);
        }

        public void OnDestroy()
        {
            Singleton<DataManager>.Instance.RemoveMoneyListener(this);
        }

        public void UpdateMoney()
        {
            var isChanger = smoothIntChanger.UpdateValue();
            // The text is rewritten only when the value moved and a label is assigned.
            if (isChanger && moneyText != null)
            {
                moneyText.text = StringParser.GetMoneyStringFormat(smoothIntChanger.CurValue);
            }
        }

        public void OnMoneyChange(int newMoney, int oldMoney)
        {
            smoothIntChanger.SetNewValue(newMoney);
        }
    }
}
