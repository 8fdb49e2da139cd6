/*
 * Checks game rules one at a time. Money limits and the free coins brackets go through a running
 * Play. Upgrade tables, weapon choice, level scaling and booster timers are tested on objects and
 * ScriptableObject assets built in code, which Asset<T> fills before any method reads them.
 */
using System;
using System.Collections.Generic;
using tapSolder;
using UnityEngine;
using UnityEngine.PlayerLoop;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class RulesTests : IDisposable
    {
        private static DataManager Data => DataManager.Instance;

        /// <summary>
        /// Several tests build GameObjects without a Play, so the host is reset here and in
        /// Dispose, as Play does.
        /// </summary>
        public RulesTests()
        {
            Host.Reset();
        }

        public void Dispose()
        {
            Host.Reset();
        }

        private static T Asset<T>(Action<T> fill) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            fill(asset);
            return asset;
        }

        [Fact]
        public void AddMoney_drops_a_sum_that_would_reach_int_max_and_SpendMoney_refuses_more_than_is_held()
        {
            using var play = new Play();
            play.ToMenu();
            Data.AddMoney(int.MaxValue - 10);
            // int.MaxValue - 10 plus 10 would reach int.MaxValue, so that sum is dropped whole;
            // adding 9 reaches int.MaxValue - 1 and is kept.
            Data.AddMoney(10);
            Assert.Equal(int.MaxValue - 10, Data.Money);
            Data.AddMoney(9);
            Assert.Equal(int.MaxValue - 1, Data.Money);

            // Spending more than is held returns false and changes nothing; spending exactly all
            // of it leaves 0.
            Assert.False(Data.SpendMoney(int.MaxValue));
            Assert.Equal(int.MaxValue - 1, Data.Money);
            Assert.True(Data.SpendMoney(int.MaxValue - 1));
            Assert.Equal(0, Data.Money);
        }

        [Fact]
        public void Upgrade_level_n_reads_entry_n_minus_1_and_the_level_past_the_table_is_max()
        {
            UpgradeLive live = Asset<UpgradeLive>(u =>
            {
                u.TypeUpgrade = TypeUpgradeEnum.Live;
                u.upgradeLevel = new[] { new UpgradeInfo { cost = 10, value = 1 }, new UpgradeInfo { cost = 20, value = 2 }, new UpgradeInfo { cost = 30, value = 3 } };
            });
            // Level 0 is worth 0 and costs 0. Level 2 reads entry 1 (value 2) and level 3 reads
            // entry 2 (cost 30), while level 4 would read a fourth entry of a three-entry table.
            Assert.Equal(0, live.GetValueUpgrade(0));
            Assert.Equal(0, live.GetCost(0));
            Assert.Equal(2, live.GetValueUpgrade(2));
            Assert.Equal(30, live.GetCost(3));
            Assert.Throws<IndexOutOfRangeException>(() => live.GetCost(4));

            UpgradeManager manager = new GameObject("UpgradeManager").AddComponent<UpgradeManager>();
            manager.Init(Asset<UpgradeConfig>(c => c.UpgradeList = new List<Upgrade> { live }));
            Assert.False(manager.isMaxUpgrade(TypeUpgradeEnum.Live, 2));
            Assert.True(manager.isMaxUpgrade(TypeUpgradeEnum.Live, 3));
        }

        [Fact]
        public void GetWeaponInfo_gives_the_last_weapon_opened_by_the_gun_level()
        {
            DefaultSettingPlayer settings = Asset<DefaultSettingPlayer>(s => s.WeaponList = new List<WeaponInfo>
            {
                new WeaponInfo { WeaponType = WeaponTypeEnum.gun, LevelOpen = 0 },
                new WeaponInfo { WeaponType = WeaponTypeEnum.shotgun, LevelOpen = 3 },
                new WeaponInfo { WeaponType = WeaponTypeEnum.autoGun, LevelOpen = 6 },
            });
            // Level 2 is below the shotgun's 3, so it gets the gun; level 4 gives the shotgun and
            // level 6 the autoGun.
            Assert.Equal(WeaponTypeEnum.gun, settings.GetWeaponInfo(2).WeaponType);
            Assert.Equal(WeaponTypeEnum.shotgun, settings.GetWeaponInfo(4).WeaponType);
            Assert.Equal(WeaponTypeEnum.autoGun, settings.GetWeaponInfo(6).WeaponType);
        }

        [Fact]
        public void Past_the_last_level_the_last_one_is_played_with_three_or_four_more_enemies_per_level_beyond()
        {
            LevelInfo first = new LevelInfo { countEmpty = 4 }, last = new LevelInfo { countEmpty = 6 };
            LevelController controller = new GameObject("LevelController").AddComponent<LevelController>();
            controller.Init(Asset<LevelConfig>(c => c.LevelInfoList = new[] { first, last }), Asset<AttackScenarioConfig>(c => c.AttackScenarios = new AttackScenario[0]));

            // The values fit the argument being the last completed level: 0 plays entry 1 with 6
            // enemies, and 3 is three levels past the table, adding 3 × 3 = 9 or 3 × 4 = 12.
            controller.StartLevel(0);
            Assert.Equal(6, controller.GetNeedKillEmpty());
            controller.StartLevel(3);
            Assert.Contains(controller.GetNeedKillEmpty(), new[] { 6 + 9, 6 + 12 });
            // The extra enemies are not written back into the config's last entry.
            Assert.Equal(6, last.countEmpty);
        }

        [Fact]
        public void A_booster_timer_reports_ready_once_after_its_time_and_again_after_a_reset()
        {
            int ready = 0;
            var timer = new BoosterTimer(TypeBoosterEnum.Shield, 1f, 0, type => ready++);
            // Each Update advances one frame: 15 of them fill half of the 1 s timer, so a frame is
            // 1/30 s, matching RunUntil's 30 steps a second.
            for (int i = 0; i < 15; i++) { timer.Update(); }
            Assert.Equal(0, ready);
            Assert.Equal(0.5f, timer.ValueCanActivity, 3);
            for (int i = 0; i < 60; i++) { timer.Update(); }
            // 75 frames pass the 1 s mark, yet ready was reported once.
            Assert.Equal(1, ready);

            timer.ResetTimer();
            for (int i = 0; i < 40; i++) { timer.Update(); }
            Assert.Equal(2, ready);
            timer.ResetTimer();
            timer.Update();
            // UpdateTime(5f) jumps past the timer's length, which reports ready and caps the fill
            // at 1.
            timer.UpdateTime(5f);
            Assert.Equal(3, ready);
            Assert.Equal(1f, timer.ValueCanActivity);
        }

        [Fact]
        public void The_free_coins_offer_pays_by_the_last_level_bracket()
        {
            using var play = new Play();
            play.StartLevel();
            LoseAndWaitForScore();
            Tap("ScorePopupClose");
            Host.Run(1);
            // Money is emptied each round, so UpgradeGun cannot buy and opens the free coins
            // offer, and its pay is then all that is held.
            foreach ((int level, int reward) in new[] { (10, 100), (11, 500), (19, 500), (20, 100), (21, 200) })
            {
                Data.CompliteLevel(level);
                Data.SpendMoney(Data.Money);
                Tap("UpgradeGun");
                Host.Run(1);
                Tap("InfoContinue");
                Assert.Equal(reward, Data.Money);
                Host.Run(1);
            }
        }
    }
}
