using UnityEngine;

namespace tapSolder
{
    /// <summary>
    /// What GameManager calls on the scene's game.
    /// </summary>
    public interface IGame
    {
        void StartGame();
    }

    /// <summary>
    /// Something that takes hits (bullets, melee strikes) and attacks.
    /// </summary>
    public interface ICharacter
    {
        /// <summary>
        /// Returns whether the hit was taken.
        /// </summary>
        bool GetDamage(float count);
        void Attack(DirectionPointEnum directionPointEnum, float damage);
    }

    /// <summary>
    /// An object ObjectsPool hands out and takes back.
    /// </summary>
    public interface IPoolObject
    {
        bool IsPooledObject { get; set; }
        void Deactivate();
        void Activate(GameObject templatePrefab);
    }

    public interface IMoneyListener
    {
        void OnMoneyChange(int newMoney, int oldMoney);
    }

    public interface ILiveListener
    {
        void OnLiveChange(float newLive, float oldLive);
    }

    public interface ICompleteLevelListener
    {
        void OnCompleteChange(int newComplete, int oldComplete);
        void OnCompleteLevel(int newComplete, int oldComplete);
    }

    public interface IActivateBoosterListener
    {
        void OnCanActivate(TypeBoosterEnum typeBoosterActivate);
        void UpdateFilling(TypeBoosterEnum typeBooster, float valueCanActivity);
    }

    public interface IBuyUpgradeListener
    {
        void OnBuyUpgrade(TypeUpgradeEnum typeUpgrade);
    }

    public interface IClickDirectionShotListener
    {
        void ClickDirectionShot(DirectionPointEnum directionPointEnum, bool isDown);
    }
}
