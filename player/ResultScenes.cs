using UnityEngine;

namespace Player
{
    /// <summary>
    /// The scenes after a level: level complete, post-complete, leaderboards, credits and the end of
    /// the game.
    /// </summary>
    public static class ResultScenes
    {
        /// <summary>
        /// Builds the named scene if it is one of these; false otherwise.
        /// </summary>
        public static bool Build(string name)
        {
            switch (name)
            {
                case "LevelComplete": LevelComplete(); return true;
                case "PostComplete": PostComplete(); return true;
                case "Leaderboard": Leaderboard(); return true;
                case "Credits": Credits(); return true;
                case "EndOfGame": EndOfGame(); return true;
                case "YouAreGood": YouAreGood(); return true;
                case "EpisodeTwo": EpisodeTwo(); return true;
                default: return false;
            }
        }

        /// <summary>
        /// A backdrop over the whole screen that a finger can touch anywhere ("tap Background").
        /// </summary>
        static void Background(Transform parent, string sprite)
        {
            GameObject go = Ui.Obj("Background", parent, 0f, 0f, 10f);
            Ui.Sprite<tk2dSprite>(go, sprite);
            go.AddComponent<BoxCollider>().size = new Vector3(320f, 480f, 1f);
        }

        static AudioClip Clip(string name)
        {
            return new AudioClip { name = name };
        }

        /// <summary>
        /// The sections show in turn: orbs, player, time, then the result with the name to
        /// change. The camera and the super star screen are apart from the screen, which hides
        /// itself while the super star shows.
        /// </summary>
        static void LevelComplete()
        {
            GameObject root = Ui.Obj("LevelComplete", null);
            LevelCompleteScreen screen = root.AddComponent<LevelCompleteScreen>();
            screen.CameraObject = Ui.Camera("Hud Camera", null, true).gameObject;
            Background(root.transform, "UI_LevelCompleteBackground");
            screen.OrbsGroup = Section<LevelCompleteOrbsSection>("Orbs", root.transform, 190f, "Skillstars/0").gameObject;
            screen.PlayerGroup = Section<LevelCompletePlayerSection>("Player", root.transform, 130f, "Skillstars/0").gameObject;
            LevelCompleteTimeSection time = Section<LevelCompleteTimeSection>("Time", root.transform, 70f, "Skillstars/0");
            time.TitleBest = Ui.Text("TimeBestTitle", time.transform, 0f, -36f).gameObject;
            time.TitleBestValue = Ui.Text("TimeBestValue", time.transform, 0f, -58f).gameObject;
            screen.TimeGroup = time.gameObject;
            LevelCompleteFinalSection result = Section<LevelCompleteFinalSection>("Result", root.transform, -20f, "SkillstarsLarge/0");
            result.Title.transform.localPosition = new Vector3(0f, -40f, 0f);
            result.Value.transform.localPosition = Vector3.zero;
            screen.NameInput = Ui.Button("NameInput", result.transform, 0f, -75f);
            result.ClickToChange = Ui.Text("ClickToChange", result.transform, 0f, -105f).gameObject;
            screen.ResultGroup = result.gameObject;
            foreach (string set in new[] { "Skillstars/", "SkillstarsExpert/", "SkillstarsLarge/", "SkillstarsExpertLarge/" }) Ui.Frames(set, 3);
            screen.ContinueButton = Ui.Button("Continue", root.transform, 0f, -190f);
            screen.SfxTick = Clip("Tick");
            screen.SfxStar = Clip("Star");
            screen.SfxStarBig = Clip("StarBig");
            Scenes.Alert(root.transform);
            screen.GfxSuperStarScreen = SuperStar();
        }

        /// <summary>
        /// A section's title, value and star; the children are named after the section.
        /// </summary>
        static T Section<T>(string name, Transform parent, float y, string star) where T : LevelCompleteSection
        {
            GameObject go = Ui.Obj(name, parent, 0f, y);
            T section = go.AddComponent<T>();
            section.Title = Ui.Text(name + "Title", go.transform, 0f, 12f).gameObject;
            section.Value = Ui.Text(name + "Value", go.transform, 0f, -12f).gameObject;
            section.Star = Ui.Obj(name + "Star", go.transform, 120f, 0f);
            Ui.Sprite<tk2dSprite>(section.Star, star);
            return section;
        }

        static GameObject SuperStar()
        {
            GameObject go = Ui.Obj("SuperStarScreen", null);
            SuperStarScreen screen = go.AddComponent<SuperStarScreen>();
            screen.star = Ui.Obj("SuperStar", go.transform, 0f, 130f);
            Ui.Sprite<tk2dSprite>(screen.star, "UI_Superstar");
            Ui.SpriteId("UI_SuperstarExpert");
            screen.txt0 = Ui.Text("Text0", go.transform, 0f, 40f).gameObject;
            screen.txt1 = Ui.Text("Text1", go.transform, 0f, 10f).gameObject;
            screen.txt2 = Ui.Text("Text2", go.transform, 0f, -20f).gameObject;
            screen.txt3 = Ui.Text("Text3", go.transform, 0f, -50f).gameObject;
            screen.btn0 = Ui.Button("Facebook", go.transform, 0f, -140f, "POST ON FACEBOOK");
            screen.btn1 = Ui.Button("Continue", go.transform, 0f, -190f, "CONTINUE");
            return go;
        }

        /// <summary>
        /// The result's place on the level's leaderboard, then on to the next level, again or back.
        /// Every text here is a string id, so button labels are keys.
        /// </summary>
        static void PostComplete()
        {
            GameObject root = Ui.Obj("PostComplete", null);
            Ui.Camera("Hud Camera", root.transform, true);
            PostCompleteScreen screen = root.AddComponent<PostCompleteScreen>();
            screen.Flipper = Ui.Flipper("Leaderboard", root.transform, 0f, 160f);
            screen.GfxLeaderboardView = LeaderboardView(root.transform, -7f, 0.3f);
            screen.ButtonNextLevel = Ui.Button("NextLevel", root.transform, 0f, -130f, "NEXT LEVEL");
            screen.ButtonTryAgain = Ui.Button("TryAgain", root.transform, 0f, -175f, "TRY AGAIN");
            screen.ButtonMainMenu = Ui.Button("MainMenu", root.transform, 0f, -220f, "MAIN MENU");
            screen.ButtonFacebook = Ui.Button("Facebook", root.transform, 0f, 210f, "POST ON FACEBOOK");
            GameObject go = Ui.Obj("ConfirmScreen", root.transform);
            ConfirmScreen confirm = go.AddComponent<ConfirmScreen>();
            confirm.lblTitle = Ui.Text("ConfirmTitle", go.transform, 0f, 60f).gameObject;
            confirm.btn0 = Ui.Button("Yes", go.transform, 0f, 0f);
            confirm.btn1 = Ui.Button("No", go.transform, 0f, -50f);
        }

        /// <summary>
        /// A level flipper over the local leaderboards, shown in the large view.
        /// </summary>
        static void Leaderboard()
        {
            GameObject root = Ui.Obj("Leaderboard", null);
            Ui.Camera("Hud Camera", root.transform, true);
            LeaderboardScreen screen = root.AddComponent<LeaderboardScreen>();
            screen.GfxLeaderboardFlipper = Ui.Flipper("Board", root.transform, 0f, 210f);
            screen.GfxLevelFlipper = Ui.ValueFlipper("Level", root.transform, 0f, 170f).gameObject;
            screen.GfxTimePeriodFlipper = Ui.Flipper("Period", root.transform, 0f, 120f);
            screen.GfxLeaderboardView = LeaderboardView(root.transform, 17f, 0.15f);
            screen.GfxGoBackButton = Ui.Button("GoBack", root.transform, 0f, -200f, "GO BACK");
        }

        /// <summary>
        /// A scrolling list drawn by its own camera into a strip of the screen (the view places the
        /// strip from the camera's rect); the camera shows the view's 180 units, about four rows
        /// under the normal and expert tabs. The strip sits where the hud shows it.
        /// </summary>
        static GameObject LeaderboardView(Transform parent, float y, float stripY)
        {
            GameObject viewport = Ui.Obj("LeaderboardViewport", parent, 0f, y, -100f);
            Camera cam = viewport.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 90f;
            cam.nearClipPlane = 0f;
            cam.farClipPlane = 2000f;
            cam.rect = new Rect(0.05f, stripY, 0.9f, 0.37f);
            GameObject go = Ui.Obj("LeaderboardView", viewport.transform, 0f, 0f, 100f);
            go.AddComponent<BoxCollider>().size = new Vector3(292f, 180f, 1f);
            LeaderboardView view = go.AddComponent<LeaderboardView>();
            view.GfxHeaderNormal = Tab("Normal", go.transform, -70f);
            view.GfxHeaderExpert = Tab("Expert", go.transform, 70f);
            view.GfxContent = Ui.Obj("Content", go.transform, 0f, 54f);
            view.EntryPrefab = Ui.Prefab("LeaderboardEntry", Entry);
            return go;
        }

        /// <summary>
        /// A tab whose sprite shows whether it is on.
        /// </summary>
        static GameObject Tab(string mode, Transform parent, float x)
        {
            GameObject go = Ui.Obj(mode, parent, x, 72f);
            Ui.Sprite<tk2dSprite>(go, "UI_Leaderboard" + mode + "Off");
            Ui.SpriteId("UI_Leaderboard" + mode + "On");
            go.AddComponent<BoxCollider>().size = new Vector3(140f, 36f, 1f);
            ToggleButton toggle = go.AddComponent<ToggleButton>();
            toggle.buttonOnSprite = "UI_Leaderboard" + mode + "On";
            toggle.buttonOffSprite = "UI_Leaderboard" + mode + "Off";
            return go;
        }

        /// <summary>
        /// One row: a striped background, the star and the name, time and date.
        /// </summary>
        static void Entry(GameObject go)
        {
            LeaderboardEntry entry = go.AddComponent<LeaderboardEntry>();
            entry.GfxBackground = Ui.Obj("Row", go.transform, 0f, 0f, 1f);
            Ui.Sprite<tk2dSprite>(entry.GfxBackground, "UI_LeaderboardEven");
            Ui.SpriteId("UI_LeaderboardOdd");
            entry.GfxStar = Ui.Obj("Star", go.transform, -125f, 0f);
            Ui.Sprite<tk2dSprite>(entry.GfxStar, "Skillstars/0");
            Ui.Frames("Skillstars/", 3);
            Ui.Frames("SkillstarsExpert/", 3);
            entry.GfxName = Ui.Text("Name", go.transform, -40f, 6f).gameObject;
            entry.GfxTime = Ui.Text("Time", go.transform, 100f, 6f).gameObject;
            entry.GfxDate = Ui.Text("Date", go.transform, -40f, -10f).gameObject;
        }

        /// <summary>
        /// Title cards, then the names scroll up over a moving background. The title and name
        /// texts are the cards and the models of the scrolling texts.
        /// </summary>
        static void Credits()
        {
            GameObject root = Ui.Obj("Credits", null);
            Ui.Camera("Hud Camera", root.transform, true);
            Credits credits = root.AddComponent<Credits>();
            credits.Music = Clip("Credits");
            Background(root.transform, "UI_CreditsBackground");
            GameObject scroll = Ui.Obj("Stars", root.transform, 0f, 0f, 30f);
            Ui.Sprite<tk2dSprite>(scroll, "UI_CreditsStars");
            GameObject follower = Ui.Obj("StarsAbove", root.transform, 0f, 512f, 30f);
            Ui.Sprite<tk2dSprite>(follower, "UI_CreditsStars");
            scroll.AddComponent<CreditScroll>().Follower = follower.transform;
            GameObject vignette = Ui.Obj("Vignette", root.transform, 0f, 0f, 20f);
            Ui.Sprite<tk2dSprite>(vignette, "UI_CreditsVignette");
            vignette.AddComponent<CreditVinjett>();
            credits.EVDAFENLogo = Ui.Sprite<tk2dSprite>(Ui.Obj("Logo", root.transform, 0f, 40f), "Logo");
            credits.TitlePrefab = Ui.Label("Title", root.transform, 0f, 25f);
            credits.NamePrefab = Ui.Label("Name", root.transform, 0f, -10f);
        }

        static void EndOfGame()
        {
            GameObject root = Ui.Obj("EndOfGame", null);
            Ui.Camera("Hud Camera", root.transform, true);
            EndOfGameScreen screen = root.AddComponent<EndOfGameScreen>();
            Ui.Sprite<tk2dSprite>(Ui.Obj("Picture", root.transform, 0f, 20f, 10f), "UI_EndOfGame");
            screen.title = Ui.Text("Title", root.transform, 0f, 160f, "GAME COMPLETED").gameObject;
            screen.btn0 = Ui.Button("Facebook", root.transform, 0f, -150f, "POST ON FACEBOOK");
            screen.btn1 = Ui.Button("MainMenu", root.transform, 0f, -200f, "MAIN MENU");
        }

        static void YouAreGood()
        {
            GameObject root = Ui.Obj("YouAreGood", null);
            Ui.Camera("Hud Camera", root.transform, true);
            root.AddComponent<YouAreGoodScreen>();
            Background(root.transform, "UI_YouAreGoodBackground");
            Ui.Text("Text", root.transform, 0f, 40f);
        }

        /// <summary>
        /// Nothing loads this scene; it is here for MainMenuScreen.OnEpisodeTwo.
        /// </summary>
        static void EpisodeTwo()
        {
            GameObject root = Ui.Obj("EpisodeTwo", null);
            Ui.Camera("Hud Camera", root.transform, true);
            EpisodeTwoScreen screen = root.AddComponent<EpisodeTwoScreen>();
            Ui.Sprite<tk2dSprite>(Ui.Obj("Picture", root.transform, 0f, 100f, 10f), "UI_EpisodeTwo");
            screen.btn0 = Ui.Button("Trailer", root.transform, 0f, -100f);
            screen.btn1 = Ui.Button("Buy", root.transform, 0f, -150f);
            screen.btn2 = Ui.Button("GoBack", root.transform, 0f, -200f);
        }
    }
}
