namespace tapSolder
{
    public enum StateGameEnum
    {
        Menu,
        Game,
        EndGame
    }

    public enum DirectionPointEnum
    {
        Left,
        Right,
        LeftUp,
        RightUp
    }

    public enum TypeEmptyEnum
    {
        Melee,
        Shoot
    }

    public enum WeaponTypeEnum
    {
        gun,
        shotgun,
        autoGun
    }

    public enum TypeBoosterEnum
    {
        Shield,
        FlyAttack
    }

    public enum TypeUpgradeEnum
    {
        Live,
        Gun,
        Booster
    }

    public enum PoolType
    {
        Bullet,
        Empty,
        EffectShot,
        Missile
    }

    /// <summary>
    /// What a purchase grants (see ShopManager.OnBuyPurchase).
    /// </summary>
    public enum GameProductType
    {
        Money,
        NoAds,
        SpecialOffer
    }

    /// <summary>
    /// The products the PurchaseConfig sells.
    /// </summary>
    public enum GameProductEnum
    {
        NoAds,
        MoneyPack,
        SpecialOffer
    }

    /// <summary>
    /// The attack scenarios a level may use (AttackScenarioConfig, LevelInfo.Scenarios).
    /// </summary>
    public enum NameScenarioEnum
    {
        Left,
        Right,
        Both,
        Air,
        Mixed
    }
}
