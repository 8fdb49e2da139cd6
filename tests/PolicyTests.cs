/*
 * Runs the privacy policy scene through Play and checks what it shows and what its link prints. It
 * also checks how acceptance is stored and skipped on the next start, the error window for an
 * unreachable document, and texts in the system's language for both the policy scene and the
 * game's popups.
 */
using System.IO;
using CymeFen;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class PolicyTests
    {
        private static string TextOf(string name) => Host.Find(name).GetComponent<Text>().text;

        [Fact]
        public void Local_document_is_shown_and_accepting_it_opens_the_game_and_is_remembered()
        {
            using var play = new Play();
            Assert.Equal("Privacy Policy", TextOf("Header"));
            // The document is shown as rich text with color tags in it.
            Assert.Contains("<color=#", TextOf("PolicyText"));
            Tap("contact");
            Assert.True(Printed("[url] https://example.com/privacy-contact"));
            // Ok is not offered before Agree; ToMenu taps Agree first.
            Assert.False(Shown("Ok"));

            play.ToMenu();
            Assert.True(Printed("[scene] 1 loaded"));
            Assert.True(Shown("StartGame"));
            // Acceptance is written to PlayerPrefs.txt in the data folder, so the restart below
            // goes straight to scene 1.
            Assert.Contains("PrivacyPolicyAccepted\t1", File.ReadAllText(Path.Combine(play.Data, "PlayerPrefs.txt")));

            play.Start();
            Assert.True(Printed("[scene] 1 loaded"));
            Assert.False(Shown("Agree"));
            Assert.True(Shown("StartGame"));
        }

        [Fact]
        public void Unreachable_document_shows_the_error_window_and_try_again_loads_again()
        {
            // This is a unique temp path with no file yet, so the first load fails.
            string file = Path.Combine(Path.GetTempPath(), "tapsolder-policy-" + System.Guid.NewGuid().ToString("N") + ".html");
            using var play = new Play("file://" + file);
            Assert.True(Shown("TryAgain"));
            Assert.Equal("No internet connection. Check your connection and try again.", TextOf("ErrorText"));
            Assert.Equal("Try again", TextOf("TryAgainText"));

            File.Copy(LocalPolicy.Substring("file://".Length), file);
            Tap("TryAgain");
            Host.Run(1);
            File.Delete(file);
            Assert.False(Shown("TryAgain"));
            Assert.Equal("Privacy Policy", TextOf("Header"));
        }

        [Fact]
        public void Texts_follow_the_language_and_an_unknown_key_comes_back_as_itself()
        {
            // This is set before the Play is made, so the program starts in Russian.
            Host.SystemLanguage = SystemLanguage.Russian;
            try
            {
                using var play = new Play();
                Assert.Equal("Я прочитал(а) и принимаю Политику конфиденциальности", TextOf("AgreeText"));
                DTextSource source = Object.FindObjectOfType<DTextSource>();
                Assert.Equal("ru", source.language);
                source.language = "en";
                Assert.Equal("I have read and accept the Privacy Policy", source.GetLocalText("agree"));
                Assert.Equal("no_such_key", DLocalizationManager.Instance.GetLocalText("no_such_key"));

                // The TextMesh Pro labels of the game's popups read the shared manager's table.
                play.StartLevel();
                LoseAndWaitForScore();
                Assert.Equal("Удвоить", Host.Find("DoubleLabel").GetComponent<TMPro.TextMeshProUGUI>().text);
            }
            finally
            {
                // English is set only once per run, by a module initializer, so later tests need
                // it restored.
                Host.SystemLanguage = SystemLanguage.English;
            }
        }
    }
}
