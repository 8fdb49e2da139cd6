/*
 * Builds the whole game scene in code. It registers the three store products, then creates and
 * fills the ManagersCreator, the camera and a GUIController holding seven screens. Last comes the
 * TapSolderGame world with its controllers, prefabs and config assets. Every component is wired
 * through Fill, which hands name/value pairs to Host.Set, so each field-name string must match a
 * field of the target. Screens are made from Ui objects (RectTransform) and the world from World
 * objects (plain transform at a local x, y); config assets are ScriptableObjects from Asset,
 * filled through their public members. Build is the only public entry and runs the other builders
 * in a fixed order.
 */
using System;
using System.Collections.Generic;
using CymeFen;
using DragonBones;
using tapSolder;
using TMPro;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Build index 1: the game, built as Unity's loader would build it from the scene file and the
    /// asset files. ManagersCreator comes first; every screen is active at load; the parts that
    /// appear later start inactive; the prefabs are held out of the scene.
    /// Places: the player stands at the origin, ground enemies walk in along y = 0 from x = ±8,
    /// flyers come in at y = 4 and stop on the diagonals the player shoots along.
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// These ids key the catalogue entries in Build and the PurchaseInfo records in Purchases.
        /// OfferId and CoinsId are also the productIdInApp of the two store popups, so one constant
        /// feeds every place that names the product.
        /// </summary>
        private const string NoAdsId = "com.example.tapsolder.noads";
        private const string CoinsId = "com.example.tapsolder.coins";
        private const string OfferId = "com.example.tapsolder.offer";

        /// <summary>
        /// The order of steps is fixed: catalogue, managers, camera, GUI, then world. Each step
        /// creates its own root objects, and only the screens are parented under another object
        /// made here, the GUIController.
        /// </summary>
        public static void Build()
        {
            // Each product id gets a (price, title) pair, keyed by the same constants Purchases
            // writes into PurchaseInfo.productId. Every configured product therefore has an entry
            // here.
            StoreStandIn.Catalogue[NoAdsId] = ("1.99 $", "No ads (Tap Solder)");
            StoreStandIn.Catalogue[CoinsId] = ("0.99 $", "1000 coins (Tap Solder)");
            StoreStandIn.Catalogue[OfferId] = ("2.99 $", "Special offer (Tap Solder)");

            ManagersCreator managers = new GameObject("ManagersCreator").AddComponent<ManagersCreator>();
            // The names must match ManagersCreator's fields exactly. The game starts in
            // StateGameEnum.Menu, and the three config assets are created fresh by Profile,
            // Upgrades and Purchases during this call.
            Fill(managers, "isDebug", true, "isFakeShop", false, "curStateGame", StateGameEnum.Menu,
                "profileName", "MainProfile", "clearProfile", false, "defaultProfile", Profile(),
                "upgradeConfig", Upgrades(), "purchaseConfig", Purchases());

            MainCamera();

            // Ui with a null parent makes the GUIController a root object. Each screen builder
            // below parents itself under its transform.
            GUIController gui = Ui("GUIController", null).AddComponent<GUIController>();
            // The list order is the order in which the controller receives its GUIScreen entries:
            // menu, game, end game, score popup, the two store popups, then the info popup. The
            // WithADs popup sells OfferId and the NoADs popup sells CoinsId.
            Fill(gui, "screens", new List<GUIScreen>
            {
                Menu(gui.transform), Game(gui.transform), EndGame(gui.transform), ScorePopup(gui.transform),
                InApp<ScreenInAppWithADsPopup>("InApp", OfferId, gui.transform),
                InApp<ScreenInAppNoADsPopup>("NoAdsInApp", CoinsId, gui.transform),
                InfoPopup(gui.transform),
            });

            // The world is built after the GUI, and its objects use plain transforms rather than
            // RectTransforms.
            World();
        }

        // ---- the screens ----

        private static GUIScreen Menu(Transform parent)
        {
            // No Button call here passes textMesh, so every menu label takes the plain Text path
            // of Label.
            ScreenMenu menu = Ui("ScreenMenu", parent).AddComponent<ScreenMenu>();
            Transform t = menu.transform;
            UnityArmatureComponent logo = Ui("Logo", t).AddComponent<UnityArmatureComponent>();
            Button start = Button("StartGame", t, "play");
            Button moreGames = Button("MoreGames", t, "more_games");
            // SettingsOpenPanel holds the open button and stays active. SettingsPanel holds close,
            // sound, music and privacy and is switched off below, so the menu loads with settings
            // closed.
            GameObject openPanel = Ui("SettingsOpenPanel", t);
            Button settings = Button("Settings", openPanel.transform, "settings");
            GameObject closePanel = Ui("SettingsPanel", t);
            Button settingsClose = Button("SettingsClose", closePanel.transform, "close");
            Button sound = Button("Sound", closePanel.transform, "sound");
            Button music = Button("Music", closePanel.transform, "music");
            Button privacy = Button("Privacy", closePanel.transform, "privacy_policy");
            GameObject noAdsPanel = Ui("NoAdsPanel", t);
            Button buyNoAds = Button("BuyNoAds", noAdsPanel.transform, "no_ads");
            closePanel.SetActive(false);

            // settingSoundImage and settingMusicImage are the Image components that Button() added
            // to those buttons, and each is paired with its own on and off sprites.
            Fill(menu, "startGameButton", start, "buyNoAdsButton", buyNoAds, "settingOpenButton", settings,
                "moreGameButton", moreGames, "settingCloseButton", settingsClose, "settingSoundButton", sound,
                "settingMusicButton", music, "privatePolicyButton", privacy,
                "noAdsPanel", noAdsPanel, "settingOpenPanel", openPanel, "settingClosePanel", closePanel,
                "settingSoundImage", sound.GetComponent<Image>(), "settingSoundOn", new Sprite("sound_on"),
                "settingSoundOff", new Sprite("sound_off"), "settingMusicImage", music.GetComponent<Image>(),
                "settingMusicOn", new Sprite("music_on"), "settingMusicOff", new Sprite("music_off"),
                "moreGameUrl", "https://example.com/more-games", "privacyUrl", "https://example.com/privacy",
                "_armatureComponentLogo", logo, "musicAudioClip", new AudioClip("menu_music"),
                "buttonClickAudioClip", new AudioClip("button_click"));
            // time1 to time3 are public fields, so they are set directly rather than through Fill.
            menu.time1 = 0.2f;
            menu.time2 = 0.1f;
            menu.time3 = 0.1f;
            return menu;
        }

        private static GUIScreen Game(Transform parent)
        {
            ScreenGame game = Ui("ScreenGame", parent).AddComponent<ScreenGame>();
            Transform t = game.transform;

            GameObject top = Ui("TopPanel", t);
            // LiveViewer, LevelViewer and MoneyViewer are plain objects made with new, not
            // components. Fill sets their fields, and the screen holds them through its own
            // fields.
            LiveViewer live = new LiveViewer();
            Fill(live, "liveSlider", Ui("LiveSlider", top.transform).AddComponent<Slider>());
            LevelViewer level = new LevelViewer();
            Fill(level, "levelCompleteSlider", Ui("LevelSlider", top.transform).AddComponent<Slider>(),
                "currentLvlText", Tmp("CurrentLevel", top.transform), "nextLvlText", Tmp("NextLevel", top.transform));
            MoneyViewer money = new MoneyViewer();
            Fill(money, "moneyText", Tmp("GameMoney", top.transform));
            Image complete = Image("CompletePanel", top.transform);

            GameObject zones = Ui("Zones", t);
            var zoneList = new List<ZoneTapControlPlayer>();
            // One zone is made per direction, using the same four DirectionPointEnum values as the
            // enemy spawn points. Each is named from the enum, e.g. ZoneLeftUp.
            foreach (DirectionPointEnum direction in new[] { DirectionPointEnum.Left, DirectionPointEnum.Right, DirectionPointEnum.LeftUp, DirectionPointEnum.RightUp })
            {
                GameObject zone = Ui("Zone" + direction, zones.transform);
                // In Unity UI a fully transparent Image is still a raycast target, so the zone
                // receives taps while drawing nothing.
                zone.AddComponent<Image>().color = Color.clear;
                ZoneTapControlPlayer tap = zone.AddComponent<ZoneTapControlPlayer>();
                Fill(tap, "directionPoint", direction);
                zoneList.Add(tap);
            }

            // The counter starts hidden and has to be switched on by the screen.
            TextMeshProUGUI counter = Tmp("Counter", t);
            counter.gameObject.SetActive(false);

            GameObject bottom = Ui("BottomPanel", t);
            var boosters = new List<BoosterButton>
            {
                BoosterButton("ShieldBooster", TypeBoosterEnum.Shield, "shield", bottom.transform),
                BoosterButton("AirBooster", TypeBoosterEnum.FlyAttack, "air_strike", bottom.transform),
            };
            LayoutElement banner = Ui("BannerContainer", t).AddComponent<LayoutElement>();

            // Strings such as levleCompleteViewer and complitePanel must match ScreenGame's field
            // names character for character; a name that matches no field leaves that reference
            // unset.
            Fill(game, "zoneTapList", zoneList, "boosterButtons", boosters, "liveViewer", live,
                "levleCompleteViewer", level, "moneyViewer", money, "bannerContainer", banner,
                "counterText", counter, "topPanel", top, "bottomPanel", bottom, "complitePanel", complete,
                "musicAudioClip", new AudioClip("game_music"));
            return game;
        }

        private static BoosterButton BoosterButton(string name, TypeBoosterEnum type, string label, Transform parent)
        {
            // The BoosterButton component sits on the same object as the Button it is given as
            // useButton. Its filling image is a child named name + "Fill", e.g. ShieldBoosterFill.
            Button button = Button(name, parent, label);
            BoosterButton booster = button.gameObject.AddComponent<BoosterButton>();
            Fill(booster, "typeBooster", type, "useButton", button, "fillingImage", Image(name + "Fill", button.transform));
            return booster;
        }

        private static GUIScreen EndGame(Transform parent)
        {
            ScreenEndGame end = Ui("ScreenEndGame", parent).AddComponent<ScreenEndGame>();
            Transform t = end.transform;
            GameObject top = Ui("EndTopPanel", t);
            MoneyViewer money = new MoneyViewer();
            Fill(money, "moneyText", Tmp("EndMoney", top.transform));
            GameObject win = Ui("WinPanel", t);
            // The win and lose texts are TextMesh Pro labels, localized from their codes.
            Label("WinLabel", win.transform, "you_win", true);
            GameObject lose = Ui("LosePanel", t);
            Label("LoseLabel", lose.transform, "you_lose", true);
            GameObject resume = Ui("ResumePanel", t);
            Button resumeButton = Button("Continue", resume.transform, "continue", true);
            TextMeshProUGUI counter = Tmp("ResumeCounter", resume.transform);
            GameObject upgrade = Ui("UpgradePanel", t);
            var upgrades = new List<UpgradeButton>
            {
                UpgradeButton("UpgradeLive", TypeUpgradeEnum.Live, "upgrade_live", upgrade.transform),
                UpgradeButton("UpgradeGun", TypeUpgradeEnum.Gun, "upgrade_gun", upgrade.transform),
                UpgradeButton("UpgradeBooster", TypeUpgradeEnum.Booster, "upgrade_booster", upgrade.transform),
            };
            GameObject restart = Ui("RestartPanel", t);
            Button restartButton = Button("Restart", restart.transform, "restart", true);
            // All six panels start inactive once their children are built, while the screen object
            // itself stays active. The resume counter and the upgrade buttons are therefore hidden
            // along with their panels.
            foreach (GameObject later in new[] { top, win, lose, resume, upgrade, restart })
            {
                later.SetActive(false);
            }

            Fill(end, "restartButton", restartButton, "panelWin", win, "panelLose", lose, "panelRestart", restart,
                "panelUpgrade", upgrade, "panelTop", top, "panelResume", resume, "resumeButton", resumeButton,
                "counterText", counter, "upgradeButtons", upgrades, "moneyViewer", money,
                "buttonClickAudioClip", new AudioClip("button_click"), "failedAudioClip", new AudioClip("level_failed"));
            return end;
        }

        private static UpgradeButton UpgradeButton(string name, TypeUpgradeEnum type, string label, Transform parent)
        {
            // Children are named from the button name, e.g. UpgradeGunValue, UpgradeGunLevel,
            // UpgradeGunCost, UpgradeGunUp and UpgradeGunDisabled. disablePanel receives a
            // GameObject, not a component.
            Button button = Button(name, parent, label, true);
            UpgradeButton upgrade = button.gameObject.AddComponent<UpgradeButton>();
            Transform t = button.transform;
            Fill(upgrade, "typeUpgrade", type, "buyButton", button, "valueUpgradeText", Tmp(name + "Value", t),
                "lvlUpgradeText", Tmp(name + "Level", t), "costUpgradeText", Tmp(name + "Cost", t),
                "upImage", Image(name + "Up", t), "disablePanel", Ui(name + "Disabled", t),
                "keyGetMoney", "getFreeCoins", "keyLvl", "level", "keyMax", "max",
                "upgradeButton", new AudioClip("upgrade"));
            return upgrade;
        }

        private static GUIScreen ScorePopup(Transform parent)
        {
            ScreenScorePopup popup = Ui("ScreenScorePopup", parent).AddComponent<ScreenScorePopup>();
            GameObject main = Ui("ScorePopupPanel", popup.transform);
            TextMeshProUGUI score = Tmp("Score", main.transform);
            Button doubleReward = Button("Double", main.transform, "double", true);
            TextMeshProUGUI scoreDouble = Tmp("ScoreDouble", doubleReward.transform);
            // The close button gets no localization label. Its only text is the ScoreClose TMP
            // child, handed over as scoreCloseText.
            Button close = Button("ScorePopupClose", main.transform);
            TextMeshProUGUI scoreClose = Tmp("ScoreClose", close.transform);
            // The no-ads panel is a sibling of the main popup panel, not inside it, so the two can
            // be shown or hidden separately.
            GameObject noAds = Ui("ScoreNoAdsPanel", popup.transform);
            Button buyNoAds = Button("ScorePopupBuyNoAds", noAds.transform, "no_ads", true);

            Fill(popup, "closeButton", close, "buyNoAdsButton", buyNoAds, "doubleRewardButton", doubleReward,
                "scoreText", score, "scoreDoubleText", scoreDouble, "scoreCloseText", scoreClose,
                "panelNoAds", noAds, "panelMainPopup", main, "buttonClickAudioClip", new AudioClip("button_click"),
                "levelFailedAudioClip", new AudioClip("level_failed"),
                "levelComplitedAudioClip", new AudioClip("level_completed"), "keyGetReward", "GetReward");
            return popup;
        }

        /// <summary>
        /// The two store popups have the same parts; prefix tells their objects apart.
        /// </summary>
        private static GUIScreen InApp<T>(string prefix, string productId, Transform parent) where T : GUIScreen
        {
            // The root is named after the screen type, and prefix names only the children. For
            // example, InApp<ScreenInAppNoADsPopup>("NoAdsInApp", CoinsId, ...) yields
            // NoAdsInAppPanel, plus NoAdsInAppBuy with NoAdsInAppBuyLabel and NoAdsInAppCost under
            // it.
            T popup = Ui(typeof(T).Name, parent).AddComponent<T>();
            GameObject main = Ui(prefix + "Panel", popup.transform);
            GameObject namePanel = Ui(prefix + "NamePanel", main.transform);
            TextMeshProUGUI title = Tmp(prefix + "Title", namePanel.transform);
            GameObject moneyPanel = Ui(prefix + "MoneyPanel", main.transform);
            TextMeshProUGUI coins = Tmp(prefix + "Coins", moneyPanel.transform);
            Image image = Image(prefix + "Image", main.transform);
            Image secondImage = Image(prefix + "SecondImage", main.transform);
            Button buy = Button(prefix + "Buy", main.transform, "buy", true);
            TextMeshProUGUI cost = Tmp(prefix + "Cost", buy.transform);
            // The Animator goes on the buy button's own object and is handed to the popup as
            // animatorBuyButton.
            Animator animator = buy.gameObject.AddComponent<Animator>();
            Button freeCoins = Button(prefix + "FreeCoins", main.transform, "free_coins", true);
            Button close = Button(prefix + "Close", main.transform, "close", true);

            Fill(popup, "productIdInApp", productId, "closeButton", close, "buyButton", buy, "freeCoinsButton", freeCoins,
                "titleText", title, "countCoinsText", coins, "costInApp", cost, "inAppImage", image,
                "secondInAppImage", secondImage, "buttonClickAudioClip", new AudioClip("button_click"),
                "keyGetMoney", "getFreeCoins", "panelMainPopup", main, "panelNamePopup", namePanel,
                "panelMoneyPopup", moneyPanel, "animatorBuyButton", animator);
            return popup;
        }

        private static GUIScreen InfoPopup(Transform parent)
        {
            // A single main panel holds the message and both buttons, so panelMainPopup covers
            // every visible part of the popup.
            ScreenInfoDisableAdsPopup popup = Ui("ScreenInfoDisableAdsPopup", parent).AddComponent<ScreenInfoDisableAdsPopup>();
            GameObject main = Ui("InfoPanel", popup.transform);
            TextMeshProUGUI message = Tmp("InfoMessage", main.transform);
            Button ok = Button("InfoContinue", main.transform, "continue", true);
            Button close = Button("InfoClose", main.transform, "close", true);
            Fill(popup, "closeButton", close, "continueButton", ok, "messageText", message,
                "buttonClickAudioClip", new AudioClip("button_click"), "openScreenAudioClip", new AudioClip("popup_open"),
                "panelMainPopup", main);
            return popup;
        }

        // ---- the world: the game object with its controllers, the prefabs and the configs ----

        private static void World()
        {
            // TapSolderGame is a root object at the origin, and every controller is its child at
            // local (0, 0). Local and world positions therefore agree for all the points placed
            // below.
            TapSolderGame game = new GameObject("TapSolderGame").AddComponent<TapSolderGame>();
            Transform t = game.transform;

            PlayerController playerController = World("PlayerController", t, 0, 0).AddComponent<PlayerController>();
            // PlayerSpawn sits at the player controller's origin, which puts the spawn transform
            // at the world origin.
            Transform playerSpawn = World("PlayerSpawn", playerController.transform, 0, 0).transform;

            EmptyController emptyController = World("EmptyController", t, 0, 0).AddComponent<EmptyController>();
            Transform e = emptyController.transform;
            // Ground points get a null max point, so their MaxPointTransform stays null. The two
            // up points stop at x = ±4, halfway in from their spawns at x = ±8 on y = 4.
            Fill(emptyController, "spawnPointList", new List<SpawnPointEmpty>
            {
                SpawnPoint(DirectionPointEnum.Left, World("SpawnLeft", e, -8, 0), null),
                SpawnPoint(DirectionPointEnum.Right, World("SpawnRight", e, 8, 0), null),
                SpawnPoint(DirectionPointEnum.LeftUp, World("SpawnLeftUp", e, -8, 4), World("MaxPointLeftUp", e, -4, 4)),
                SpawnPoint(DirectionPointEnum.RightUp, World("SpawnRightUp", e, 8, 4), World("MaxPointRightUp", e, 4, 4)),
            }, "emptyList", new List<Empty>());

            // Missiles come from above the view and fall where the enemies stop: the melee and
            // shooter attack distances on the ground and the flyers' stop points.
            BoosterController boosterController = World("BoosterController", t, 0, 0).AddComponent<BoosterController>();
            Transform b = boosterController.transform;
            // There are three spawns across the top at x = -6, 0 and 6, and six targets in pairs
            // mirrored about x = 0: (±1.5, 0), (±4, 0) and (±4, 4).
            Fill(boosterController,
                "spawnAirMissileList", new List<Transform>
                {
                    World("MissileSpawn1", b, -6, 7).transform, World("MissileSpawn2", b, 0, 7).transform, World("MissileSpawn3", b, 6, 7).transform,
                },
                "targetAirMissleList", new List<Transform>
                {
                    World("MissileTarget1", b, -1.5f, 0).transform, World("MissileTarget2", b, 1.5f, 0).transform,
                    World("MissileTarget3", b, -4, 0).transform, World("MissileTarget4", b, 4, 0).transform,
                    World("MissileTarget5", b, -4, 4).transform, World("MissileTarget6", b, 4, 4).transform,
                });

            // The pool component is created here but filled only once the prefabs exist and have
            // been marked.
            ObjectsPool pool = World("ObjectsPool", t, 0, 0).AddComponent<ObjectsPool>();
            LevelController levelController = World("LevelController", t, 0, 0).AddComponent<LevelController>();
            Fill(levelController, "timeDelaySpawn", 1f);

            // Prefabs.
            ExplosionObject explosion = Prefab("Explosion").AddComponent<ExplosionObject>();
            // A single explosion object is shared: the missile and all three enemy prefabs receive
            // it as explosionObject.
            Fill(explosion, "timeToDestroy", 2f, "_armatureComponent", explosion.gameObject.AddComponent<UnityArmatureComponent>());
            // The three player bullets get speedFlyDefault 10 and the enemy bullet gets 1.
            Bullet gunBullet = BulletPrefab("GunBullet", 10f);
            Bullet shotGunBullet = BulletPrefab("ShotGunBullet", 10f);
            Bullet autoGunBullet = BulletPrefab("AutoGunBullet", 10f);
            Bullet enemyBullet = BulletPrefab("EnemyBullet", 1f);
            Player player = PlayerPrefab();
            Missile missile = Prefab("Missile").AddComponent<Missile>();
            Fill(missile, "speedFly", 10f, "explosionRadius", 1.5f, "explosionObject", explosion,
                "flyAudioClip", new AudioClip("missile_fly"), "explosionAudioClip", new AudioClip("missile_explosion"));

            // The melee enemy's attack is an inactive child, MeleeStrike, with a 0.8 radius
            // collider and timeToDestroy 0.3, handed over as attackGameObject.
            EmptyMelee melee = EnemyPrefab<EmptyMelee>("MeleeEnemy", TypeEmptyEnum.Melee, false, explosion);
            MeleeWeapon strike = World("MeleeStrike", melee.transform, 0, 0).AddComponent<MeleeWeapon>();
            strike.gameObject.AddComponent<CircleCollider2D>().radius = 0.8f;
            Fill(strike, "timeToDestroy", 0.3f);
            strike.gameObject.SetActive(false);
            Fill(melee, "attackGameObject", strike);
            // The shooter's muzzle sits 0.2 above its centre and the flyer's 0.3 below. The flyer
            // keeps TypeEmptyEnum.Shoot and differs from the shooter by canFly = true.
            EmptyShoot shooter = EnemyPrefab<EmptyShoot>("ShooterEnemy", TypeEmptyEnum.Shoot, false, explosion);
            Fill(shooter, "bulletPrefab", enemyBullet, "spawnBulletTransform", World("ShooterMuzzle", shooter.transform, 0, 0.2f).transform);
            EmptyFlyShoot flyer = EnemyPrefab<EmptyFlyShoot>("FlyerEnemy", TypeEmptyEnum.Shoot, true, explosion);
            Fill(flyer, "bulletPrefab", enemyBullet, "spawnBulletTransform", World("FlyerMuzzle", flyer.transform, 0, -0.3f).transform);

            // Ten root objects are marked. Children such as the shield, the muzzles and
            // MeleeStrike belong to their roots and are not marked on their own.
            foreach (Component prefab in new Component[] { explosion, gunBullet, shotGunBullet, autoGunBullet, enemyBullet, player, missile, melee, shooter, flyer })
            {
                Host.MarkPrefab(prefab.gameObject);
            }

            // count becomes countPregenerateByPrefab for each entry: 6 for each of the four
            // bullets and for the missile, and 3 for each enemy and for the explosion.
            Fill(pool, "poolTypeObjects", new[]
            {
                PoolEntry(PoolType.Bullet, 6, gunBullet, shotGunBullet, autoGunBullet, enemyBullet),
                PoolEntry(PoolType.Empty, 3, melee, shooter, flyer),
                PoolEntry(PoolType.EffectShot, 3, explosion),
                PoolEntry(PoolType.Missile, 6, missile),
            });
            Fill(playerController, "playerPrefab", player, "spawnTransform", playerSpawn);
            // The configs are built after the prefabs because PlayerSettings, Boosters and
            // EnemySettings store those prefab components.
            Fill(game, "controllerPlayer", playerController, "emptyController", emptyController,
                "boosterController", boosterController, "objectsPool", pool, "levelController", levelController,
                "defaultSettingPlayer", PlayerSettings(player, gunBullet, shotGunBullet, autoGunBullet),
                "boosterConfig", Boosters(missile), "defaultSettingEmpty", EnemySettings(melee, shooter, flyer),
                "attackScenario", Scenarios(), "levelConfig", Levels());
        }

        private static SpawnPointEmpty SpawnPoint(DirectionPointEnum direction, GameObject spawn, GameObject maxPoint)
        {
            // maxPoint may be null; the null-conditional then leaves MaxPointTransform null
            // instead of throwing.
            return new SpawnPointEmpty { DirectionPoint = direction, SpawnTransform = spawn.transform, MaxPointTransform = maxPoint?.transform };
        }

        private static PoolTypeObjects PoolEntry(PoolType type, int count, params Component[] prefabs)
        {
            // Array.ConvertAll maps each prefab component to its GameObject in argument order, and
            // no prefabs gives an empty array.
            return new PoolTypeObjects
            {
                poolType = type,
                countPregenerateByPrefab = count,
                prefabsForPool = Array.ConvertAll(prefabs, p => p.gameObject),
            };
        }

        private static Player PlayerPrefab()
        {
            GameObject go = Prefab("Player");
            // The body collider has radius 0.5, while the shield child below gets radius 1. The
            // shield child is switched off, so the player starts without it.
            go.tag = "Player";
            go.AddComponent<CircleCollider2D>().radius = 0.5f;
            Player player = go.AddComponent<Player>();
            PlayerAnimation animation = go.AddComponent<PlayerAnimation>();
            Fill(animation, "_armatureComponent", go.AddComponent<UnityArmatureComponent>(),
                "getDamageAudioClip", new AudioClip("player_damage"), "deathAudioClip", new AudioClip("player_death"),
                "rescueAudioClip", new AudioClip("player_rescue"));

            GameObject shieldObject = World("Shield", go.transform, 0, 0);
            shieldObject.tag = "Shield";
            shieldObject.AddComponent<CircleCollider2D>().radius = 1f;
            Shield shield = shieldObject.AddComponent<Shield>();
            Fill(shield, "_armatureComponent", shieldObject.AddComponent<UnityArmatureComponent>(),
                "soundOn", new AudioClip("shield_on"), "soundOff", new AudioClip("shield_off"));
            shieldObject.SetActive(false);

            // currentBulletTransform starts as the same transform as bulletGunTransform, matching
            // the plain gun, whose LevelOpen is 0 in PlayerSettings.
            Transform gun = World("GunMuzzle", go.transform, 0, 0.2f).transform;
            Fill(player, "securityShield", shield, "bulletGunTransform", gun,
                "bulletShotGunTransform", World("ShotGunMuzzle", go.transform, 0, 0.15f).transform,
                "bulletAutoGunTransform", World("AutoGunMuzzle", go.transform, 0, 0.25f).transform,
                "currentBulletTransform", gun);
            return player;
        }

        private static Bullet BulletPrefab(string name, float speed)
        {
            // Every bullet gets timeToDestroy 4 and a 0.2 radius collider. Its spriteBullet is an
            // empty child named name + "Sprite".
            GameObject go = Prefab(name);
            go.AddComponent<CircleCollider2D>().radius = 0.2f;
            Bullet bullet = go.AddComponent<Bullet>();
            Fill(bullet, "timeToDestroy", 4f, "speedFlyDefault", speed, "spriteBullet", World(name + "Sprite", go.transform, 0, 0));
            return bullet;
        }

        private static T EnemyPrefab<T>(string name, TypeEmptyEnum type, bool canFly, ExplosionObject explosion) where T : Empty
        {
            // Every enemy is tagged Enemy and given a 0.5 radius collider. Its clip names derive
            // from name, e.g. FlyerEnemy_move, FlyerEnemy_attack and FlyerEnemy_death.
            GameObject go = Prefab(name);
            go.tag = "Enemy";
            go.AddComponent<CircleCollider2D>().radius = 0.5f;
            T enemy = go.AddComponent<T>();
            Fill(enemy, "explosionObject", explosion, "typeEmpty", type, "canFly", canFly,
                "_armatureComponent", go.AddComponent<UnityArmatureComponent>(),
                "moveAudioClip", new AudioClip(name + "_move"), "attackAudioClip", new AudioClip(name + "_attack"),
                "deathAudioClip", new AudioClip(name + "_death"));
            return enemy;
        }

        // ---- the config assets, as filled in their asset files ----

        private static DefaultProfile Profile()
        {
            DefaultProfile profile = Asset<DefaultProfile>("DefaultProfile");
            // Activator.CreateInstance with nonPublic = true works even when PlayerData's
            // parameterless constructor is not public.
            profile.profileData = new GameData
            {
                PlayerData = (PlayerData)Activator.CreateInstance(typeof(PlayerData), true),
                UpgradeData = new UpgradeData(),
            };
            return profile;
        }

        private static UpgradeConfig Upgrades()
        {
            UpgradeConfig config = Asset<UpgradeConfig>("UpgradeConfig");
            // Each tuple is (cost, value) for one level, lowest level first. Health has three
            // levels, Gun five and Boosters three.
            config.UpgradeList = new List<Upgrade>
            {
                Upgrade<UpgradeLive>(TypeUpgradeEnum.Live, "Health", "More health at the start of a level", (30, 20f), (60, 40f), (120, 60f)),
                Upgrade<UpgradeGun>(TypeUpgradeEnum.Gun, "Gun", "Faster bullets; the shotgun opens at level 2, the automatic at 4",
                    (40, 1f), (80, 2f), (120, 3f), (160, 4f), (200, 5f)),
                Upgrade<UpgradeBooster>(TypeUpgradeEnum.Booster, "Boosters", "Boosters reload faster (seconds)", (50, 1f), (100, 2f), (200, 3f)),
            };
            return config;
        }

        private static Upgrade Upgrade<T>(TypeUpgradeEnum type, string name, string description, params (int cost, float value)[] levels) where T : Upgrade
        {
            // The asset and its sprite are both named after T, e.g. UpgradeGun. A level tuple such
            // as (40, 1f) becomes UpgradeInfo { cost = 40, value = 1 }.
            T upgrade = Asset<T>(typeof(T).Name);
            upgrade.NameUpgrade = name;
            upgrade.DescriptionUpgrade = description;
            upgrade.UpgradeSprite = new Sprite(typeof(T).Name);
            upgrade.TypeUpgrade = type;
            upgrade.upgradeLevel = Array.ConvertAll(levels, l => new UpgradeInfo { cost = l.cost, value = l.value });
            return upgrade;
        }

        private static PurchaseConfig Purchases()
        {
            PurchaseConfig config = Asset<PurchaseConfig>("PurchaseConfig");
            // Only the coin pack is Consumable, while no-ads and the offer are NonConsumable.
            // productValue is 0, 1000 and 2000 in that order.
            config.purchases = new[]
            {
                Purchase(GameProductType.NoAds, GameProductEnum.NoAds, ProductType.NonConsumable, NoAdsId, "product_noads", 0),
                Purchase(GameProductType.Money, GameProductEnum.MoneyPack, ProductType.Consumable, CoinsId, "product_coins", 1000),
                Purchase(GameProductType.SpecialOffer, GameProductEnum.SpecialOffer, ProductType.NonConsumable, OfferId, "product_offer", 2000),
            };
            return config;
        }

        private static PurchaseInfo Purchase(GameProductType type, GameProductEnum product, ProductType behavior, string id, string title, int value)
        {
            // The same id fills both productId and productIdIOS. Only SpecialOffer gets
            // outlineMark true and the -50% text; the others get an empty txtMark. Sprite names
            // derive from title, e.g. product_coins_icon.
            return new PurchaseInfo
            {
                type = type, gameProduct = product, behavior = behavior, productId = id, productIdIOS = id,
                productTitle = title, productValue = value, productIcon = new Sprite(title + "_icon"),
                markOutlineSprite = new Sprite(title + "_mark"), outlineMark = type == GameProductType.SpecialOffer,
                txtMark = type == GameProductType.SpecialOffer ? "-50%" : "",
            };
        }

        private static DefaultSettingPlayer PlayerSettings(Player skin, Bullet gun, Bullet shotGun, Bullet autoGun)
        {
            DefaultSettingPlayer settings = Asset<DefaultSettingPlayer>("DefaultSettingPlayer");
            settings.DefaultSkin = skin;
            settings.Live = 100;
            settings.TimeFires = 0.3f;
            settings.SpeedBullet = 12;
            settings.Damage = 50;
            // LevelOpen 0, 2 and 4 agree with the Gun upgrade description. countBullet and
            // delayBullet are 1 and 0 for the gun, 3 and 0.05 for the shotgun, and 2 and 0.1 for
            // the automatic.
            settings.WeaponList = new List<WeaponInfo>
            {
                new WeaponInfo { BulletPrefab = gun, WeaponType = WeaponTypeEnum.gun, ShootAudioClip = new AudioClip("gun_shot"), LevelOpen = 0, countBullet = 1, delayBullet = 0f },
                new WeaponInfo { BulletPrefab = shotGun, WeaponType = WeaponTypeEnum.shotgun, ShootAudioClip = new AudioClip("shotgun_shot"), LevelOpen = 2, countBullet = 3, delayBullet = 0.05f },
                new WeaponInfo { BulletPrefab = autoGun, WeaponType = WeaponTypeEnum.autoGun, ShootAudioClip = new AudioClip("autogun_shot"), LevelOpen = 4, countBullet = 2, delayBullet = 0.1f },
            };
            return settings;
        }

        private static BoosterConfig Boosters(Missile missile)
        {
            // The list order is shield, then air strike, with ActionTime 3 and 1 and TimeReload 10
            // and 15. Only the air strike holds a prefab, the missile.
            BoosterShield shield = Asset<BoosterShield>("BoosterShield");
            shield.NameBooster = "Shield";
            shield.DescriptionBooster = "Blocks all damage for a while";
            shield.BoosterSprite = new Sprite("booster_shield");
            shield.ActionTime = 3;
            shield.TypeBooster = TypeBoosterEnum.Shield;
            shield.TimeReload = 10;
            BoosterAttackAir air = Asset<BoosterAttackAir>("BoosterAttackAir");
            air.NameBooster = "Air strike";
            air.DescriptionBooster = "Missiles fall where the enemies stand";
            air.BoosterSprite = new Sprite("booster_air");
            air.ActionTime = 1;
            air.TypeBooster = TypeBoosterEnum.FlyAttack;
            air.TimeReload = 15;
            air.MissilePrefab = missile;
            BoosterConfig config = Asset<BoosterConfig>("BoosterConfig");
            config.BoosterList = new List<Booster> { shield, air };
            return config;
        }

        private static DefaultSettingEmpty EnemySettings(EmptyMelee melee, EmptyShoot shooter, EmptyFlyShoot flyer)
        {
            DefaultSettingEmpty settings = Asset<DefaultSettingEmpty>("DefaultSettingEmpty");
            // The flyer entry matches the shooter's figures except for CanFly true and
            // DistanceAttack 0.
            settings.EnemyInfoList = new List<EmptyInfo>
            {
                new EmptyInfo { EmptyPrefab = melee, TypeEmpty = TypeEmptyEnum.Melee, CanFly = false, Live = 100, Damage = 20, SpeedAttack = 1, DistanceAttack = 1.2f, Speed = 4, DelayAttack = 0.5f },
                new EmptyInfo { EmptyPrefab = shooter, TypeEmpty = TypeEmptyEnum.Shoot, CanFly = false, Live = 150, Damage = 10, SpeedAttack = 2, DistanceAttack = 4, Speed = 4, DelayAttack = 0.5f },
                new EmptyInfo { EmptyPrefab = flyer, TypeEmpty = TypeEmptyEnum.Shoot, CanFly = true, Live = 150, Damage = 10, SpeedAttack = 2, DistanceAttack = 0, Speed = 4, DelayAttack = 0.5f },
            };
            return settings;
        }

        private static AttackScenarioConfig Scenarios()
        {
            AttackScenarioConfig config = Asset<AttackScenarioConfig>("AttackScenarioConfig");
            // L, R, LU and RU alias the four spawn directions, and M and S the two enemy types,
            // only to keep the table below short.
            const DirectionPointEnum L = DirectionPointEnum.Left, R = DirectionPointEnum.Right, LU = DirectionPointEnum.LeftUp, RU = DirectionPointEnum.RightUp;
            const TypeEmptyEnum M = TypeEmptyEnum.Melee, S = TypeEmptyEnum.Shoot;
            // Each part pairs a spawn direction with an enemy type. Air uses only the up spawns,
            // the ones with a max point. Mixed uses all four directions in the order L, RU, R, LU.
            config.AttackScenarios = new[]
            {
                Scenario(NameScenarioEnum.Left, (L, M), (L, S)),
                Scenario(NameScenarioEnum.Right, (R, M), (R, S)),
                Scenario(NameScenarioEnum.Both, (L, M), (R, M)),
                Scenario(NameScenarioEnum.Air, (LU, S), (RU, S)),
                Scenario(NameScenarioEnum.Mixed, (L, M), (RU, S), (R, S), (LU, S)),
            };
            return config;
        }

        private static AttackScenario Scenario(NameScenarioEnum name, params (DirectionPointEnum direction, TypeEmptyEnum type)[] parts)
        {
            // NameScenario is the enum value's name, e.g. "Mixed". Parts are appended in argument
            // order, so AttackParts keeps the table's order.
            AttackScenario scenario = new AttackScenario { NameScenario = name.ToString(), Scenario = name };
            foreach (var part in parts)
            {
                scenario.AttackParts.Add(new PartAttackScenario { DirectionSpawn = part.direction, TypeEmpty = part.type });
            }
            return scenario;
        }

        /// <summary>
        /// Each level has more enemies, a little more life and more scenarios than the one before.
        /// The melee enemy stops 1.2 from the player, the shooter 4; a flyer takes the shooter's
        /// figures and stops at its point on the diagonal.
        /// </summary>
        private static LevelConfig Levels()
        {
            LevelConfig config = Asset<LevelConfig>("LevelConfig");
            NameScenarioEnum[][] scenarios =
            {
                new[] { NameScenarioEnum.Left, NameScenarioEnum.Right },
                new[] { NameScenarioEnum.Left, NameScenarioEnum.Right, NameScenarioEnum.Both },
                new[] { NameScenarioEnum.Both, NameScenarioEnum.Air },
                new[] { NameScenarioEnum.Both, NameScenarioEnum.Air, NameScenarioEnum.Mixed },
                new[] { NameScenarioEnum.Air, NameScenarioEnum.Mixed },
            };
            // The array is sized from the scenario table, so adding a row adds a level.
            config.LevelInfoList = new LevelInfo[scenarios.Length];
            for (int i = 0; i < scenarios.Length; i++)
            {
                // For index i, numberLvl is i + 1, countEmpty is 4 + 2i, melee life is 100 + 25i
                // and shooter life is 150 + 25i. Level 1 has 4 enemies with lives 100/150; level 5
                // has 12 with lives 200/250.
                LevelInfo level = new LevelInfo { numberLvl = i + 1, countEmpty = 4 + 2 * i, Scenarios = new List<NameScenarioEnum>(scenarios[i]) };
                // The third entry repeats the shooter's arguments and differs only in its last
                // argument, true.
                level.LevelEmpties = new[]
                {
                    new LevelEmpty(TypeEmptyEnum.Melee, true, 100 + 25 * i, 20, 1, 1.2f, 4, 0.5f, 10, false),
                    new LevelEmpty(TypeEmptyEnum.Shoot, true, 150 + 25 * i, 10, 2, 4, 4, 0.5f, 15, false),
                    new LevelEmpty(TypeEmptyEnum.Shoot, true, 150 + 25 * i, 10, 2, 4, 4, 0.5f, 15, true),
                };
                config.LevelInfoList[i] = level;
            }
            return config;
        }

        // ---- small builders, shared with PolicyScene ----

        internal static void MainCamera()
        {
            // The camera sits at z = -10, facing the z = 0 plane where World places everything.
            // The view Rect spans x -9 to 9 and y -5 to 5, so the ±8 spawns fall inside it.
            GameObject go = World("Main Camera", null, 0, 0);
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 0, -10);
            Host.Set(go.AddComponent<UnityEngine.Camera>(), "view", new Rect(-9, -5, 18, 10));
        }

        /// <summary>Sets serialized fields by name, as the loader does: name, value, name, value...</summary>
        internal static void Fill(object target, params object[] fields)
        {
            // Pairs are read two at a time. An odd count makes fields[i + 1] throw
            // IndexOutOfRangeException, and a non-string name throws InvalidCastException. Pairs
            // before the failing one stay set.
            for (int i = 0; i < fields.Length; i += 2)
            {
                Host.Set(target, (string)fields[i], fields[i + 1]);
            }
        }

        internal static GameObject Ui(string name, Transform parent)
        {
            // The RectTransform is given at creation, so the object is a UI element from the
            // start. SetParent with worldPositionStays false keeps its local values instead of
            // recomputing them to hold its world position.
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        internal static GameObject World(string name, Transform parent, float x, float y)
        {
            // localPosition is set after parenting, so x and y are relative to the parent.
            // SpawnLeft at (-8, 0) lands at world (-8, 0) only because EmptyController and
            // TapSolderGame sit at the origin.
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>
        /// A prefab is a root World object at the origin. It is marked as a prefab only when
        /// World() passes it to Host.MarkPrefab.
        /// </summary>
        private static GameObject Prefab(string name) => World(name, null, 0, 0);

        private static T Asset<T>(string name) where T : ScriptableObject
        {
            // CreateInstance gives an in-memory ScriptableObject, and the name is set so each
            // config asset carries its own name.
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        internal static Image Image(string name, Transform parent) => Ui(name, parent).AddComponent<Image>();

        internal static Text Text(string name, Transform parent, string text)
        {
            // This builds the plain Text path used by Label, which passes an empty string and
            // leaves the text to DLocalizeMe.
            Text label = Ui(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        private static TextMeshProUGUI Tmp(string name, Transform parent) => Ui(name, parent).AddComponent<TextMeshProUGUI>();

        /// <summary>
        /// A Text whose DLocalizeMe fills it from the Localization table at Start; with textMesh, a
        /// TextMeshProUGUI with DLocalizeMeTextMesh (the screens whose own texts are TextMesh Pro).
        /// </summary>
        private static void Label(string name, Transform parent, string code, bool textMesh = false)
        {
            // The TMP branch returns early, so a label object never gets both a Text and a
            // TextMeshProUGUI or both localizers.
            if (textMesh)
            {
                Tmp(name, parent).gameObject.AddComponent<DLocalizeMeTextMesh>().code = code;
                return;
            }
            Text(name, parent, "").gameObject.AddComponent<DLocalizeMe>().code = code;
        }

        /// <summary>A button with its own Image and, given a localization code, a label under it.</summary>
        internal static Button Button(string name, Transform parent, string labelCode = null, bool textMesh = false)
        {
            // The Image is added before the Button, which lets GetComponent<Image>() on the
            // button's object find it, as Menu does for its sound and music images. A null
            // labelCode skips the label, while an empty code still creates one.
            GameObject go = Ui(name, parent);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            if (labelCode != null)
            {
                Label(name + "Label", go.transform, labelCode, textMesh);
            }
            return button;
        }
    }
}
