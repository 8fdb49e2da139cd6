/*
 * Plays the game end to end through Play. Each test starts the program in a data folder of its
 * own, reaches the menu or a level by tapping objects by name, and steps the host's clock. It then
 * checks what is on screen by object name, and the game's state through the DataManager and
 * TapSolderGame singletons. Calls to play.Start restart on the same folder, so they show what was
 * saved. Fights go through Defend and losses come from waiting, while ads and payments are read
 * from the printed log or switched with StoreStandIn.Pays.
 */
using System.IO;
using System.Reflection;
using tapSolder;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class GameTests
    {
        /// <summary>
        /// These are properties, not stored fields: Play.Start clears the game's static fields and
        /// makes new singletons, so a kept reference would outlive its run.
        /// </summary>
        private static DataManager Data => DataManager.Instance;
        private static TapSolderGame Game => TapSolderGame.Instance;

        private static string SpriteOf(string name) => Host.Find(name).GetComponent<Image>().sprite.name;

        [Fact]
        public void The_saved_profile_is_read_back_and_a_missing_one_is_made_from_the_default()
        {
            using var play = new Play();
            play.ToMenu();
            // Reaching the menu writes the profile into this Play's folder, and a new profile
            // starts with lastLevel -1 and no money.
            Assert.True(File.Exists(Path.Combine(play.Data, "MainProfile.json")));
            Assert.Equal(-1, Data.GetCurrentData.PlayerData.lastLevel);
            Assert.Equal(0, Data.Money);

            Data.AddMoney(250);
            // BuyLevel raises the Live upgrade to 1 without spending, as the 250 read back after
            // the restart shows.
            Data.BuyLevel(TypeUpgradeEnum.Live);
            Data.CompliteLevel(1);
            Data.SetMusicValue(0);
            Data.DisableAds();
            Host.Run(1.5f);

            // This restarts on the same folder, so each value below is read from the saved
            // profile; the music value also reaches SoundManager's global volume.
            play.Start();
            Assert.Equal(250, Data.Money);
            Assert.Equal(1, Data.GetCurrentUpgradeData.levelUpgradeLive);
            Assert.Equal(1, Data.GetCurrentData.PlayerData.lastLevel);
            Assert.Equal(0, Data.MusicValue);
            Assert.Equal(0, SoundManager.globalMusicVolume);
            Assert.True(Data.IsAdsDisabled);
        }

        [Fact]
        public void Menu_sound_toggle_is_kept_and_start_shows_the_game_screen()
        {
            using var play = new Play();
            play.ToMenu();
            Tap("Settings");
            Host.Run(1);
            Tap("Sound");
            Assert.Equal("sound_off", SpriteOf("Sound"));

            play.Start();
            Tap("Settings");
            Host.Run(1);
            Assert.Equal("sound_off", SpriteOf("Sound"));
            Assert.Equal(0, SoundManager.globalSoundsVolume);

            Tap("SettingsClose");
            Host.Run(1);
            Tap("StartGame");
            Host.Run(0.5f);
            Assert.False(Shown("StartGame"));
            Assert.True(Shown("ZoneLeft"));

            // Start while the settings still slide in: they slide out first, then the game starts.
            play.Start();
            Tap("Settings");
            Tap("StartGame");
            Host.Run(1.2f);
            Assert.True(Shown("Settings"));
            Host.Run(1);
            Assert.True(Shown("ZoneLeft"));
        }

        [Fact]
        public void An_enemy_from_above_is_the_flyer_of_the_asked_type()
        {
            using var play = new Play();
            play.StartLevel();
            var settings = (DefaultSettingEmpty)typeof(TapSolderGame).GetField("defaultSettingEmpty", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game);
            // A flying Melee entry is put first, reusing the first prefab, so a spawner that took
            // the first flyer without matching the asked type would give the wrong class.
            settings.EnemyInfoList.Insert(0, new EmptyInfo { EmptyPrefab = settings.EnemyInfoList[0].EmptyPrefab, TypeEmpty = TypeEmptyEnum.Melee, CanFly = true });
            Game.ControllerEmpty.Spawn(DirectionPointEnum.LeftUp, TypeEmptyEnum.Shoot, new LevelInfo().GetInfoEmpty(TypeEmptyEnum.Shoot));
            Assert.IsType<EmptyFlyShoot>(Game.ControllerEmpty.EmptyList[^1]);
        }

        [Fact]
        public void Holding_the_zones_wins_the_level_and_saves_it()
        {
            using var play = new Play();
            play.StartLevel();
            // The first level needs 4 kills, and winning it moves lastLevel from -1 to 0.
            Assert.Equal(4, Game.CountNeedKill);
            Defend();
            Assert.Equal(4, Game.CountKillEmpty);
            Assert.True(RunUntil(() => Shown("WinPanel"), 2));
            Assert.Equal(0, Data.GetCurrentData.PlayerData.lastLevel);
        }

        [Fact]
        public void A_player_who_does_nothing_loses_and_nothing_is_saved()
        {
            using var play = new Play();
            play.StartLevel();
            // With no input the player is worn down within 90 s, and lastLevel stays -1, so a loss
            // saves no progress.
            Assert.True(RunUntil(() => Shown("LosePanel"), 90));
            Assert.True(Game.ControllerPlayer.Live <= 0);
            Assert.Equal(-1, Data.GetCurrentData.PlayerData.lastLevel);
        }

        [Fact]
        public void The_shield_blocks_damage_for_its_time()
        {
            using var play = new Play();
            play.StartLevel();
            ICharacter player = Game.ControllerPlayer.PlayerTransform.GetComponent<ICharacter>();
            Tap("ShieldBooster");
            Assert.True(Shown("Shield"));
            // Under the shield 30 damage leaves the full 100 lives, and the booster button is
            // locked at once.
            player.GetDamage(30);
            Assert.Equal(100, Game.ControllerPlayer.Live);
            Assert.False(Host.Find("ShieldBooster").GetComponent<Button>().interactable);

            // Four seconds later the shield is gone and the same hit takes 100 down to 70.
            Host.Run(4);
            Assert.False(Shown("Shield"));
            player.GetDamage(30);
            Assert.Equal(70, Game.ControllerPlayer.Live);
        }

        [Fact]
        public void The_air_strike_kills_the_enemies_at_its_targets_and_the_button_refills()
        {
            using var play = new Play();
            play.StartLevel();
            Assert.True(RunUntil(() => Game.ControllerEmpty.EmptyList.Count >= 2, 10));
            Host.Run(2.5f);
            int kills = Game.CountKillEmpty, standing = Game.ControllerEmpty.EmptyList.Count;
            Tap("AirBooster");
            Host.Run(2);
            // The missiles may miss one enemy: kills must rise by at least standing - 1, so with 3
            // enemies standing, 2 more kills pass.
            Assert.True(Game.CountKillEmpty >= kills + standing - 1, "the missiles killed " + (Game.CountKillEmpty - kills) + " of " + standing);

            Button air = Host.Find("AirBooster").GetComponent<Button>();
            Assert.False(air.interactable);
            Host.Run(15);
            Assert.True(air.interactable);
        }

        [Fact]
        public void Continue_after_a_rewarded_video_resumes_the_level_with_its_kills()
        {
            using var play = new Play();
            play.StartLevel();
            Defend(kills: 1);
            // Defend stops at the first kill, so the player then loses and the continue offer
            // shows.
            Assert.True(RunUntil(() => Shown("Continue"), 90));
            Host.Run(0.5f);
            Tap("Continue");
            Assert.True(Printed("[ad] rewarded video shown"));
            Host.Run(1);
            Assert.True(Shown("ZoneLeft"));
            Assert.Equal(StateGameEnum.Game, GameManager.Instance.CurrentStateGame);
            // Continuing keeps the kill made before the loss and refills the lives to 100.
            Assert.Equal(1, Game.CountKillEmpty);
            Assert.Equal(100, Game.ControllerPlayer.Live);
        }

        [Fact]
        public void Score_popup_close_adds_the_gold_double_adds_it_twice_and_the_third_close_opens_a_store_popup()
        {
            using var play = new Play();
            play.StartLevel();
            Defend(kills: 1);
            // Gold is read before the loss, since the score popup pays what the level earned.
            int gold = Game.CountGetGold;
            LoseAndWaitForScore();
            Tap("ScorePopupClose");
            Host.Run(1);
            Assert.Equal(gold, Data.Money);
            Assert.True(RunUntil(() => Shown("Restart"), 2));

            Tap("Restart");
            Host.Run(3);
            Defend(kills: 1);
            int second = Game.CountGetGold;
            LoseAndWaitForScore();
            Tap("Double");
            Host.Run(1);
            // Double pays the second round twice: with 3 gold and then 5, Money is 3 + 2 × 5 = 13.
            Assert.Equal(gold + 2 * second, Data.Money);

            RunUntil(() => Shown("Restart"), 2);
            Tap("Restart");
            Host.Run(3);
            LoseAndWaitForScore();
            Tap("ScorePopupClose");
            Host.Run(1);
            Assert.True(Shown("NoAdsInAppClose"));
        }

        [Fact]
        public void Buying_an_upgrade_spends_money_and_raises_max_lives_and_short_money_offers_free_coins()
        {
            using var play = new Play();
            play.StartLevel();
            Data.AddMoney(30);
            LoseAndWaitForScore();
            Tap("ScorePopupClose");
            Host.Run(1);

            Tap("UpgradeLive");
            Assert.Equal(0, Data.Money);
            Assert.Equal(1, Data.GetCurrentUpgradeData.levelUpgradeLive);

            // With 0 coins, UpgradeGun opens the free coins offer instead of buying; continuing
            // pays 100 and leaves the gun at level 0.
            Tap("UpgradeGun");
            Host.Run(1);
            Tap("InfoContinue");
            Assert.Equal(100, Data.Money);
            Assert.Equal(0, Data.GetCurrentUpgradeData.levelUpgradeWeapon);

            Host.Run(1);
            Tap("Restart");
            Host.Run(1);
            // One Live level makes the next level start at 120 max lives, 20 above the 100 seen in
            // the shield test.
            Assert.Equal(120, Game.ControllerPlayer.MaxLive);
        }

        private static void OpenStorePopup(Play play)
        {
            play.ToMenu();
            GUIController.Instance.PushScreen(GUIController.Instance.FoundScreen<ScreenInAppNoADsPopup>());
            Host.Run(1.5f);
        }

        [Fact]
        public void Store_popup_free_coins_pay_through_a_video_and_its_buy_is_answered_unpaid()
        {
            using var play = new Play();
            OpenStorePopup(play);
            Assert.Equal("0.99 $", Host.Find("NoAdsInAppCost").GetComponent<TMPro.TextMeshProUGUI>().text);
            Tap("NoAdsInAppFreeCoins");
            Assert.Equal(100, Data.Money);

            Tap("NoAdsInAppBuy");
            Host.Run(1);
            Assert.Equal(100, Data.Money);
            Assert.True(Shown("NoAdsInAppBuy"));
        }

        [Fact]
        public void Purchases_change_nothing_unpaid_and_grant_when_the_store_pays_or_the_shop_is_fake()
        {
            using var play = new Play();
            play.ToMenu();
            Tap("BuyNoAds");
            Host.Run(1);
            Assert.False(Data.IsAdsDisabled);
            Assert.True(Shown("NoAdsPanel"));

            // Once Pays is set, the same button turns ads off and hides the panel, and the store
            // popup's buy grants 1000 coins.
            StoreStandIn.Pays = true;
            Tap("BuyNoAds");
            Host.Run(1.5f);
            Assert.True(Data.IsAdsDisabled);
            Assert.False(Shown("NoAdsPanel"));
            GUIController.Instance.PushScreen(GUIController.Instance.FoundScreen<ScreenInAppNoADsPopup>());
            Host.Run(1.5f);
            Tap("NoAdsInAppBuy");
            Host.Run(1);
            Assert.Equal(1000, Data.Money);

            play.Start();
            Assert.True(Data.IsAdsDisabled);
            Assert.False(Shown("NoAdsPanel"));

            // A second Play gets a new data folder; its scene tweak sets ManagersCreator's private
            // isFakeShop flag right after the game scene is built.
            using var fake = new Play(tweakGameScene: () => Host.Set(Object.FindObjectOfType<ManagersCreator>(), "isFakeShop", true));
            fake.ToMenu();
            Tap("BuyNoAds");
            Host.Run(1);
            // Pays is false in this run, so the ads are turned off by the fake shop rather than by
            // a paying store.
            Assert.False(StoreStandIn.Pays);
            Assert.True(Data.IsAdsDisabled);
        }

        [Fact]
        public void No_video_shows_the_toast_and_the_banner_height_sizes_the_banner_space()
        {
            using var play = new Play();
            OpenStorePopup(play);
            // With no video, the toast line must carry text past its 8-character "[toast] " prefix
            // and must not be the raw ads_error key, and no coins are paid.
            RewardedAds.Instance.VideoAvailable = false;
            Tap("NoAdsInAppFreeCoins");
            Assert.Contains(Host.Printed, l => l.StartsWith("[toast] ") && l.Length > 8 && !l.Contains("ads_error"));
            Assert.Equal(0, Data.Money);

            Tap("NoAdsInAppClose");
            Host.Run(1);
            Tap("StartGame");
            Host.Run(1);
            // The banner space stays hidden until a banner height is set, then takes that height
            // as its minimum.
            Assert.False(Shown("BannerContainer"));
            AdmobController.Instance.SetBannerHeight(120);
            Assert.True(Shown("BannerContainer"));
            Assert.Equal(120, Host.Find("BannerContainer").GetComponent<LayoutElement>().minHeight);
        }

        [Fact]
        public void The_debug_overlay_shows_the_players_lives_and_the_kills()
        {
            using var play = new Play();
            play.StartLevel();
            Defend(kills: 1);
            // The text from Host.Look holds the debug overlay, whose labels stay Russian even with
            // English set; it shows the current lives and the kills over the needed 4.
            string screen = Host.Look();
            Assert.Contains("[GUI]  Текущие жизни: " + Game.ControllerPlayer.Live, screen);
            Assert.Contains("Прохождение: 1/4", screen);
        }
    }
}
