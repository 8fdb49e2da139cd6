using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Example;
using tapSolder;
using UnityEngine;
using UnityEngine.PlayerLoop;
using Xunit;

// The stand-in runs one program at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One program run with the example's two scenes, in a data folder of its own. Disposing it
    /// fails the test when a script threw.
    /// </summary>
    public sealed class Play : IDisposable
    {
        public static readonly string LocalPolicy = "file://" + Path.Combine(AppContext.BaseDirectory, "policy.html");
        public readonly string Data = Path.Combine(Path.GetTempPath(), "tapsolder-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>The tests read the English texts whatever the machine's language.</summary>
        [ModuleInitializer]
        internal static void English() => Host.SystemLanguage = SystemLanguage.English;

        public Play(string policyUrl = null, Action tweakGameScene = null)
        {
            Directory.CreateDirectory(Data);
            Start(policyUrl, tweakGameScene);
        }

        /// <summary>A (new) start of the program on the same data folder.</summary>
        public void Start(string policyUrl = null, Action tweakGameScene = null)
        {
            Host.Reset();
            // A new process starts with the game's static fields empty (ShopManager keeps its store in one).
            foreach (FieldInfo field in typeof(TapSolderGame).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsLiteral && !f.IsInitOnly))
            {
                field.SetValue(null, null);
            }
            Host.Output = null;
            Host.PersistentDataPath = Data;
            Host.RegisterScene(0, () => PolicyScene.Build(policyUrl ?? LocalPolicy));
            Host.RegisterScene(1, () =>
            {
                GameScene.Build();
                tweakGameScene?.Invoke();
            });
            Host.LoadFirstScene(0);
            Host.Run(1);
        }

        public void ToMenu()
        {
            Tap("Agree");
            Tap("Ok");
            Host.Run(1.5f);
        }

        /// <summary>Start, then the menu's outro and the 3-2-1 countdown.</summary>
        public void StartLevel()
        {
            ToMenu();
            Tap("StartGame");
            Host.Run(3f);
        }

        public static void Tap(string name)
        {
            Assert.True(Host.Click(name), name);
            Host.Step();
        }

        public static bool Shown(string name) => Host.Find(name) != null;

        public static bool Printed(string line) => Host.Printed.Contains(line);

        public static bool RunUntil(Func<bool> done, float seconds)
        {
            for (int i = 0; i < seconds * 30 && !done(); i++)
            {
                Host.Step();
            }
            return done();
        }

        private static bool Playing => GameManager.Instance.CurrentStateGame == StateGameEnum.Game;

        /// <summary>Holds the zone toward the nearest enemy until the level ends or kills reach the count.</summary>
        public static void Defend(int kills = int.MaxValue, float seconds = 90f)
        {
            for (int i = 0; i < seconds * 5 && Playing && TapSolderGame.Instance.CountKillEmpty < kills; i++)
            {
                Empty enemy = TapSolderGame.Instance.ControllerEmpty.EmptyList.OrderBy(e => Mathf.Abs(e.transform.position.x)).FirstOrDefault();
                if (enemy != null)
                {
                    Vector3 p = enemy.transform.position;
                    Host.Press(p.y > 2 ? (p.x < 0 ? "ZoneLeftUp" : "ZoneRightUp") : (p.x < 0 ? "ZoneLeft" : "ZoneRight"));
                }
                Host.Run(0.2f);
            }
            foreach (string zone in new[] { "ZoneLeft", "ZoneRight", "ZoneLeftUp", "ZoneRightUp" })
            {
                Host.Release(zone);
            }
        }

        /// <summary>Does nothing until the level is lost and the continue offer has run out.</summary>
        public static void LoseAndWaitForScore()
        {
            Assert.True(RunUntil(() => Shown("LosePanel"), 90f), "the level was not lost");
            Assert.True(RunUntil(() => Shown("ScorePopupClose"), 10f), "no score popup");
            Host.Run(1f);
        }

        public void Dispose()
        {
            string[] thrown = Host.Printed.Where(l => l.StartsWith("[exception]")).ToArray();
            Host.Reset();
            Directory.Delete(Data, true);
            Assert.Empty(thrown);
        }
    }
}
