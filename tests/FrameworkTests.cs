/*
 * Checks the game's non-gameplay services, each in its own test: saved player settings and
 * level-pack mapping, translated text, the store, purchase history and the ad schedule, internet
 * enforcement, and small helpers for hashing, strings, version numbers, tokens, JSON, files, web
 * requests, logging, word wrap, timelines, one-shot callbacks and the stopwatch. Tests that change
 * process-wide state, such as environment variables, console output or reachability, set it back
 * in finally blocks. The Framework alias reaches the ad class in a separately aliased assembly.
 */
#define ENABLE_PROFILER
extern alias Framework;

using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using EVDAFEN.JSON;
using UnityEngine;
using Xunit;

namespace EVDAFEN.Tests
{
    public class FrameworkTests : EngineTest
    {
        [Fact]
        public void PlayerProgressSurvivesARestart()
        {
            UserSettings s = UserSettings.I;
            // The star counts are stored separately for each mode: 2 with the flag false and 3
            // with it true.
            s.SetLevelStar(3, 2, false);
            s.SetLevelStar(3, 3, true);
            s.SetBestTime(42.5f, 3, false);
            s.SetHighestPlayedLevel(4);
            // Setting the highest played level to 2 after 4 does not lower it. The reload still
            // reads 4, and 5 as the maximum selectable level.
            s.SetHighestPlayedLevel(2);
            s.SetCompletedLevel(4, false);
            // Level 23 falls in the Extended pack, so only that pack's last selection changes,
            // while Original reads 5.
            s.SetLastSelectedLevel(23);
            s.SetCurrentPack(LevelPack.Extended);
            s.SetExpert(true);
            s.SetVibration(false);
            s.SetUserName("ACE");
            s.SetHasShownYouAreGood(true);
            s.SetString("free", "text");
            // Rebuilds the settings as a restart would, so each assertion below reads the value
            // back from storage.
            UserSettings again = SettingsAfterRestart();

            Assert.Equal(2, again.GetLevelStar(3, false));
            Assert.Equal(3, again.GetLevelStar(3, true));
            Assert.Equal(42.5f, again.GetBestTime(3, false));
            Assert.Equal(4, again.GetHighestPlayedLevel(LevelPack.Original));
            Assert.Equal(5, again.GetMaxSelectableLevel(LevelPack.Original));
            Assert.Equal(5, again.GetLastSelectedLevel(LevelPack.Original));
            Assert.Equal(23, again.GetLastSelectedLevel(LevelPack.Extended));
            Assert.Equal(LevelPack.Extended, again.GetCurrentPack());
            Assert.True(again.expert);
            Assert.False(again.GetVibration());
            Assert.Equal("ACE", again.GetUserName());
            Assert.True(again.GetHasShownYouAreGood());
            Assert.Equal("text", again.GetString("free"));
            Assert.True(again.GetHasAnyProgress());

            Storage.temporary.Set("a", 1);
            Storage.temporary.Set("b", 2);
            Storage.temporary.Delete("a");
            Assert.False(Storage.temporary.Has("a"));
            // Delete with no key clears all temporary storage, and reading a missing int then
            // gives 0.
            Storage.temporary.Delete();
            Assert.Equal(0, Storage.temporary.GetInt("b"));
        }

        [Fact]
        public void LevelPacksAndSceneNames()
        {
            UserSettings s = UserSettings.I;
            // Levels 1 to 20 belong to Original and 21 to 32 to Extended. Level 33 is past the
            // maximum of 32 and is reported as Original.
            Assert.Equal(LevelPack.Original, s.GetPackFromLevelNum(20));
            Assert.Equal(LevelPack.Extended, s.GetPackFromLevelNum(21));
            Assert.Equal(LevelPack.Original, s.GetPackFromLevelNum(33));
            Assert.Equal(21, s.GetPackMinLevel(LevelPack.Extended));
            Assert.Equal(20, s.GetPackMaxLevel(LevelPack.Original));
            // Relative numbers count from the pack's first level, so level 25 is the fifth level
            // of Extended.
            Assert.Equal(5, s.GetRelativeLevel(25, LevelPack.Extended));
            Assert.Equal(32, s.GetMaxLevel());
            Assert.Equal("level2-7", s.GetSceneName(7));
            Assert.Equal("level2b-25", s.GetSceneName(25));
        }

        [Fact]
        public void TranslatedTextFallsBackToEnglish()
        {
            string previous = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
            // Points the resource lookup at the test folder, so that the language files written
            // below are the ones that get loaded.
            Environment.SetEnvironmentVariable("UNITY_RESOURCES", Folder);
            try
            {
                // The English file mixes CRLF and LF line endings and holds an escaped newline, so
                // parsing must handle both and unescape the value.
                File.WriteAllText(Path.Combine(Folder, "en.txt"), "\"Level\" = \"LEVEL %d\"\r\n\"Hi\" = \"Hello\\nthere\"\n\"Sum\" = \"1+1=2\"\n");
                File.WriteAllText(Path.Combine(Folder, "de.txt"), "\"Level\" = \"STUFE %d\"\n");
                Language.SetLanguage(SystemLanguage.German);
                Assert.Equal("STUFE 3", Language.Get("Level", 3));
                Assert.Equal("STUFE x", Language.Get("Level", "x"));
                // A key missing from the German file returns itself prefixed with "?" instead of
                // the English text.
                Assert.Equal("?Hi", Language.Get("Hi"));
                // With no Japanese file present, the language falls back to "en".
                Language.SetLanguage(SystemLanguage.Japanese);
                Assert.Equal("en", Language.LanguageID);
                Assert.Equal("Hello\nthere", Language.Get("Hi"));
                Assert.Equal("1+1=2", Language.Get("Sum"));
            }
            finally
            {
                // Restoring the variable and English keeps later tests unaffected.
                Environment.SetEnvironmentVariable("UNITY_RESOURCES", previous);
                Language.SetLanguage(SystemLanguage.English);
            }
        }

        [Fact]
        public void RemoveAdsStoreEndsUnpaid()
        {
            SolmeLioStore store = SolmeLioStore.Instance;
            store.Init();
            Assert.False(SolmeLioStore.HasRemovedAds());
            Assert.False(UserSettings.I.GetIsPayingUser());
            Assert.True(SolmeLioStore.IsReadyForPurchase);

            string failed = null;
            SolmeLioStore.PurchaseFailedHandler onFailed = (canceled, id, message) => failed = id + (canceled ? " canceled" : " failed");
            store.onPurchaseFailed += onFailed;
            // The failure handler has already run when the call returns. It must report a failure,
            // not a cancel, and no ads-removed or paying state may be recorded.
            store.TryPurchaseRemoveAds();
            store.onPurchaseFailed -= onFailed;
            Assert.Equal(SolmeLioStore.ProductIdRemoveAds + " failed", failed);
            Assert.False(SolmeLioStore.HasRemovedAds());
            Assert.False(UserSettings.I.GetIsPayingUser());
        }

        [Fact]
        public void PurchaseHistoryIsReadBack()
        {
            GooglePlayBilling.SetOwned(SolmeLioStore.ProductIdRemoveAds, true);
            try
            {
                // A new manager created after the purchase still sees it, so the purchase history
                // is saved.
                new GooglePlayPurchaseManager().Purchase(SolmeLioStore.ProductIdRemoveAds, 1);
                GooglePlayPurchaseManager reloaded = new GooglePlayPurchaseManager();
                Assert.True(reloaded.HasPurchased(SolmeLioStore.ProductIdRemoveAds));
                Assert.Equal(1, reloaded.GetPurchaseItem(SolmeLioStore.ProductIdRemoveAds).quantity);

                GooglePlayBilling.SetOwned(SolmeLioStore.ProductIdRemoveAds, false);
                // Restoring after ownership is revoked clears the saved history for later
                // managers.
                reloaded.RestorePurchases();
                Assert.False(new GooglePlayPurchaseManager().HasPurchasedAnything());
            }
            finally
            {
                GooglePlayBilling.SetOwned(SolmeLioStore.ProductIdRemoveAds, false);
            }
        }

        [Fact]
        public void AdScheduleBeforeALevel()
        {
            SolmeLioStore.Instance.Init();
            Assert.IsType<VungleManagerAndroid>(VungleManager.Instance);
            Framework::SolmeLioAds.ReportHaveSeenAd();

            // After an ad has been seen, level 2 gets no ad, level 4 a forced one and level 25 a
            // remove-ads prompt.
            Assert.Equal(Framework::SolmeLioAds.AdAction.None, Framework::SolmeLioAds.GetShowAdBeforePlayingLevel(2));
            Assert.Equal(Framework::SolmeLioAds.AdAction.ShowAdForced, Framework::SolmeLioAds.GetShowAdBeforePlayingLevel(4));
            Assert.Equal(Framework::SolmeLioAds.AdAction.ShowRemoveAds, Framework::SolmeLioAds.GetShowAdBeforePlayingLevel(25));

            UserSettings.I.SetHighestPlayedLevel(6);
            Framework::SolmeLioAds.ReportHaveSeenAd();
            Framework::SolmeLioAds.AdAction[] actions = new Framework::SolmeLioAds.AdAction[8];
            // Eight calls in a row for level 4, with highest played level 6, show the cycle: only
            // calls 2 and 6, four apart, ask for anything, first a skippable ad and then the
            // remove-ads prompt.
            for (int i = 0; i < actions.Length; i++) actions[i] = Framework::SolmeLioAds.GetShowAdBeforePlayingLevel(4);
            Assert.Equal(new[] { 1, 5 }, Array.FindAll(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, i => actions[i] != Framework::SolmeLioAds.AdAction.None));
            Assert.Equal(Framework::SolmeLioAds.AdAction.ShowAdSkippable, actions[1]);
            Assert.Equal(Framework::SolmeLioAds.AdAction.ShowRemoveAds, actions[5]);
        }

        [Fact]
        public void InternetIsEnforcedOnlyForNonPayingUsersOffline()
        {
            try
            {
                // Internet is enforced only when the network is unreachable and the user is not
                // paying.
                Application.internetReachability = NetworkReachability.NotReachable;
                Assert.True(UserSettings.I.GetEnforceInternet());
                UserSettings.I.SetIsPayingUser(true);
                Assert.False(UserSettings.I.GetEnforceInternet());
                UserSettings.I.SetIsPayingUser(false);
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                Assert.False(UserSettings.I.GetEnforceInternet());
            }
            finally
            {
                // Reachability is restored even if an assertion fails. The paying flag is reset
                // only on the success path.
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        [Fact]
        public void HashesAndStrings()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5.Md5Sum("abc"));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc".MD5Sum());
            Assert.Equal("de7c9b85b8b78aa6bc8a7a36f70a90701c9db4d9", "The quick brown fox jumps over the lazy dog".HMACSHA1("key"));
            Assert.Equal("f7bc83f430538424b13298e6aa6fb143ef4d59a14946175997479dbc2d1a3cd8", "The quick brown fox jumps over the lazy dog".HMACSHA256("key"));
            // The break comes after the space that ends the first 10 characters, which stays on
            // the first line.
            Assert.Equal("aaaa bbbb \ncccc", "aaaa bbbb cccc".WordWrap(10));
            Assert.True("abc1".IsValidCSharpIdentifier());
            Assert.True("_my_field".IsValidCSharpIdentifier());
            Assert.False("1abc".IsValidCSharpIdentifier());
            // Each byte becomes two lowercase hex digits: 10 gives 0a and 255 gives ff.
            Assert.Equal("0aff", new byte[] { 10, 255 }.ToHexString());
        }

        [Fact]
        public void VersionNumbersParseAndCompare()
        {
            // Missing parts read as 0, and a non-numeric part turns the whole version into 0.0.0.
            Assert.Equal("1.2.0", new VersionNumber("1.2").ToString());
            Assert.False(new VersionNumber("1.2").HasBuildNumber);
            Assert.Equal("0.0.0", new VersionNumber("1.x.3").ToString());
            // Parts compare as numbers, so 2 is less than 10.
            Assert.True(new VersionNumber("1.2.3") < new VersionNumber("1.10.0"));
            Assert.True(new VersionNumber("1.2.3.4") > new VersionNumber("1.2.3.1"));
            // A three-part number equals a four-part one with the same first three parts, while
            // two four-part numbers are ordered by the fourth part.
            Assert.True(new VersionNumber("1.2.3") == new VersionNumber("1.2.3.9"));
        }

        [Fact]
        public void TokenizerSplitsText()
        {
            TextTokenizer t = new TextTokenizer("abc123 (x)");
            Assert.Equal("abc", t.TakeToken(TextTokenizer.TokenType.Identifier));
            Assert.Equal("123", t.TakeToken(TextTokenizer.TokenType.Digits));
            // Peeking does not consume the token, so the next take still returns "(".
            Assert.Equal("(", t.PeekToken());
            Assert.Equal('(', t.TakePunctuationToken());
            t.ExpectToken("x");
            // A mismatch throws FormatException. By then "x" has been taken and the stream is at
            // its end.
            Assert.Throws<FormatException>(() => t.ExpectToken("y"));
            Assert.True(t.IsEndOfStream);
        }

        [Fact]
        public void JsonAndUnixTimes()
        {
            JValue json = "{\"t\": 86400, \"n\": null}".DecodeJSON();
            Assert.True(json.IsObject);
            // 86400 seconds after the epoch is one day, giving January 2, 1970 UTC. A JSON null
            // reads as the epoch itself.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), json["t"].FromJsonUnixTime());
            Assert.Equal(DateTimeExtensions.UnixEpoch, json["n"].FromJsonUnixTime());
            Assert.Equal(86400L, new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToUnixTime());
            // Malformed JSON returns null instead of throwing.
            Assert.Null("{broken".DecodeJSON());
        }

        [Fact]
        public void FileUtilityMakesNestedFolders()
        {
            string path = Path.Combine(Folder, "a", "b", "c");
            FileUtility.EnsureDirectoryExists(path);
            Assert.True(Directory.Exists(path));
        }

        [Fact]
        public void WWWUtilityFetchesAUrl()
        {
            using (HttpListener listener = new HttpListener())
            {
                // The random port between 20000 and 39999 lowers the chance of a clash with a port
                // already in use.
                int port = 20000 + new System.Random().Next(20000);
                string url = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Add(url);
                listener.Start();
                // The server thread answers exactly one request, echoing its path, then exits.
                Thread server = new Thread(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("hello " + context.Request.Url.AbsolutePath);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                server.Start();

                string text = null;
                WWWUtility.OpenURL(url + "page", (ok, www) => text = ok ? www.text : "error");
                // The callback arrives through the frame loop, so frames are pumped until it sets
                // the text.
                RunUntil(() => text != null);
                Assert.Equal("hello /page", text);

                bool? failed = null;
                // Nothing is expected to listen on port 1, so the request must reach the callback
                // with ok set to false.
                WWWUtility.OpenURL("http://127.0.0.1:1/", (ok, www) => failed = !ok);
                RunUntil(() => failed != null);
                Assert.True(failed);
            }
        }

        [Fact]
        public void UDebugFormatsWithItsLevel()
        {
            StringWriter output = new StringWriter();
            TextWriter previous = Console.Out;
            // Console output is captured to check the exact log line, then restored in finally.
            Console.SetOut(output);
            try
            {
                UnityEngine.Debug.verbose = true;
                uDebug.Info("hp {0}", 5);
            }
            finally
            {
                Console.SetOut(previous);
            }
            Assert.Equal("(INFO) hp 5", output.ToString().Trim());
        }

        [Fact]
        public void WordWrapCutsLongWordsEvenAtWidthOne()
        {
            // Width 5 gives four characters per line, and a word longer than that is split.
            Assert.Equal("abcd\nefgh", WordWrap.Wrap("abcdefgh", 5));
            string wrapped = null;
            // Width 1 runs on a task with a five-second limit, so a wrap that never ends fails the
            // test instead of hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(() => wrapped = WordWrap.Wrap("ab", 1)).Wait(5000));
            Assert.Equal("a\nb", wrapped);
        }

        [Fact]
        public void TimelineNodesGetTheirProgress()
        {
            float progress = -1;
            Timeline timeline = new Timeline();
            timeline.AddEndMethod(2, 4, t => progress = t);
            // The node spans times 2 to 4, so an update at 3 gives (3 − 2) / (4 − 2) = 0.5.
            timeline.Update(3);
            Assert.Equal(0.5f, progress);
        }

        [Fact]
        public void OnceRunsItsCallbackOnTheFirstSignalOnly()
        {
            Action signal = null;
            int calls = 0;
            // Once subscribes through the ref to the signal, so later invocations of the delegate
            // reach it.
            ListExtension.Once(ref signal, () => calls++);
            signal();
            signal();
            Assert.Equal(1, calls);
        }

        [Fact]
        public void StopWatchStopsItsSectionsSoLaterOnesNestRight()
        {
            StopWatch watch = new StopWatch();
            watch.Reset();
            watch.Start("outer");
            watch.Start("inner");
            // Stop with no name closes the innermost open section, "inner", leaving "outer" open.
            watch.Stop();
            watch.Start("next");
            watch.Stop("next");
            watch.Stop("outer");
            watch.Start("later");
            watch.Stop("later");
            string report = watch.GetReport();
            // Sections started inside "outer" are indented by one space, while "later", started
            // after "outer" stopped, has none.
            Assert.Contains("\n inner ", report);
            Assert.Contains("\n next ", report);
            Assert.Contains("\nlater ", report);
        }
    }
}
