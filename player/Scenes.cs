/*
 * Builds every scene the game loads by name. Build handles the three menu scenes itself, passes
 * the result screens to ResultScenes, sends "level2" names with a number after the dash to
 * LevelScene, and gives any other name a scene with only a camera. Each builder makes a root
 * object with a "Hud Camera", adds the screen script and fills its fields with child objects made
 * through Ui, at fixed positions on a 320 by 480 layout. Options, calibration, Sphero connection
 * and alert screens are built by shared helpers and hang under the menu roots. Has lets Engine
 * refuse a level scene whose tilemap resource is absent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The scenes the game loads by name, built with the objects and fields their scripts look up.
    /// No game logic lives here.
    /// </summary>
    public static class Scenes
    {
        public static void Build(string name)
        {
            switch (name)
            {
                case "MainMenu": MainMenu(); break;
                case "LevelSelect": LevelSelect(); break;
                case "LoadLevel": LoadLevel(); break;
                default:
                    if (ResultScenes.Build(name)) break;
                    int level;
                    // "level2-7" gives the text after the dash, "7", so level 7 is built. A name
                    // with no dash makes IndexOf return -1, Substring(0) keeps the whole name,
                    // TryParse fails and the scene is empty.
                    if (name.StartsWith("level2") && int.TryParse(name.Substring(name.IndexOf('-') + 1), out level)) LevelScene.Build(level);
                    else Empty(name);
                    break;
            }
        }

        /// <summary>
        /// Whether the build has the scene: every level scene has its level data in Resources.
        /// </summary>
        public static bool Has(string name)
        {
            // Names not starting with "level2" always count as present. A level name needs a
            // "<name>-main.tilemap" TextAsset in Resources.
            return !name.StartsWith("level2") || Resources.Load(name + "-main.tilemap", typeof(TextAsset)) != null;
        }

        /// <summary>
        /// A scene whose screen comes with a later part of the game: only its camera.
        /// </summary>
        static void Empty(string name)
        {
            // The camera hangs under a root named after the scene, so "look" shows nothing there.
            Ui.Camera("Hud Camera", Ui.Obj(name, null).transform, true);
        }

        static void MainMenu()
        {
            GameObject root = Ui.Obj("MainMenu", null);
            Ui.Camera("Hud Camera", root.transform, true);
            MainMenuScreen menu = root.AddComponent<MainMenuScreen>();
            Transform buttons = Ui.Obj("Buttons", root.transform).transform;
            menu.btn0 = Ui.Button("NewGame", buttons, 0f, 100f);
            menu.btn1 = Ui.Button("ContinueGame", buttons, 0f, 50f);
            menu.btn2 = Ui.Button("Options", buttons, 0f, 0f);
            menu.btn3 = Ui.Button("Leaderboards", buttons, 0f, -50f);
            menu.btn4 = Ui.Button("Credits", buttons, 0f, -100f);
            // Built in the main menu form, which adds the difficulty and Facebook controls.
            OptionScreen(root.transform, true);
            CalibrateScreen(root.transform);
            Alert(root.transform);
        }

        static void LevelSelect()
        {
            GameObject root = Ui.Obj("LevelSelect", null);
            LevelSelectScreen screen = root.AddComponent<LevelSelectScreen>();
            // Unlike the other scenes, the screen keeps a reference to its camera.
            screen.viewCamera = Ui.Camera("Hud Camera", root.transform, true);
            screen.title = Ui.Text("Title", root.transform, 0f, 210f).gameObject;
            // The screen holds the flipper's FlipperButton component, not the object.
            screen.LevelPackFlipper = Ui.Flipper("Pack", root.transform, 0f, 170f).GetComponent<FlipperButton>();
            screen.levelCircle = LevelCircle(root.transform, LevelPack.Original);
            screen.levelCircleExtended = LevelCircle(root.transform, LevelPack.Extended);
            screen.btnStart = Ui.Button("StartLevel", root.transform, 0f, -130f);
            screen.btnRemoveAds = Ui.Button("RemoveAds", root.transform, 0f, -170f, "REMOVE ADS");
            screen.btnBack = Ui.Button("MainMenu", root.transform, 0f, -210f, "MAIN MENU");
            screen.btnCheat = Ui.Button("Cheat", root.transform, 0f, -250f);
            // The unlock effect is made through a prefab callback that adds the effect script and
            // a particle child, and only the script is kept.
            screen.UnlockEffect = Ui.Prefab("UnlockAllEffect", go =>
            {
                UnlockAllEffect effect = go.AddComponent<UnlockAllEffect>();
                effect.UnlockParticle = Ui.Obj("UnlockParticle", go.transform);
                effect.UnlockParticle.AddComponent<ParticleSystem>();
            }).GetComponent<UnlockAllEffect>();
        }

        /// <summary>
        /// A pack's circle of levels: per level a "Selected" marker, a star and a "Collider" to
        /// touch, laid out around the centre.
        /// </summary>
        static LevelCircle LevelCircle(Transform parent, LevelPack pack)
        {
            GameObject go = Ui.Obj(pack == LevelPack.Original ? "LevelCircle" : "LevelCircleExtended", parent, 0f, 20f);
            LevelCircle circle = go.AddComponent<LevelCircle>();
            circle.Pack = pack;
            circle.InCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            circle.levelMap = Ui.Obj("LevelMap", go.transform);
            circle.levelName = Ui.Text("LevelName", go.transform, 0f, 0f).gameObject;
            Transform stars = Ui.Obj("Stars", go.transform).transform;
            // The level range comes from user settings, so the number of positions around the
            // circle follows the pack's size.
            int min = UserSettings.I.GetPackMinLevel(pack), max = UserSettings.I.GetPackMaxLevel(pack);
            for (int level = min; level <= max; level++)
            {
                // Levels start at the top (π/2) and go clockwise in equal steps. With four levels
                // they sit at 90, 0, -90 and -180 degrees on a radius of 110 units.
                float angle = Mathf.PI / 2f - 2f * Mathf.PI * (level - min) / (max - min + 1);
                Vector3 at = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * 110f;
                GameObject selected = Ui.Obj("Selected" + level, go.transform, at);
                Ui.Sprite<tk2dSprite>(selected, "unlocked_" + level);
                // The number is zero-padded to two digits: level 7 gives "Select07", level 12
                // gives "Select12".
                Ui.SpriteId((level < 10 ? "Select0" : "Select") + level);
                selected.AddComponent<LevelSelectGfx>();
                // Each star sits 15 units below its level's marker, under the shared "Stars"
                // group.
                Ui.Sprite<tk2dSprite>(Ui.Obj("Star" + level, stars, at + new Vector3(0f, -15f, 0f)), "Skillstars/0");
                // A separate 30 by 30 collider per level, named "Collider" plus the number, takes
                // the touch.
                Ui.Obj("Collider" + level, go.transform, at).AddComponent<BoxCollider>().size = new Vector3(30f, 30f, 1f);
            }
            Ui.Frames("Skillstars/", 3);
            Ui.Frames("SkillstarsExpert/", 3);
            // Only the Original pack's circle gets a background.
            if (pack == LevelPack.Original) Ui.Sprite<tk2dSprite>(Ui.Obj("Background20", go.transform), "Background20");
            return circle;
        }

        static void LoadLevel()
        {
            GameObject root = Ui.Obj("LoadLevel", null);
            Ui.Camera("Hud Camera", root.transform, true);
            LoadLevelScreen screen = root.AddComponent<LoadLevelScreen>();
            screen.title = Ui.Text("Title", root.transform, 0f, 210f).gameObject;
            screen.levelName = Ui.Text("LevelName", root.transform, 0f, 180f).gameObject;
            screen.LoadingTip = Ui.Text("LoadingTip", root.transform, 0f, -150f, "LOADING HINT");
            screen.background = Ui.Obj("Background", root.transform);
            screen.helpGroup = Ui.Obj("Help", root.transform);
            screen.levelCircle = LevelCircle(root.transform, LevelPack.Original).gameObject;
            screen.levelCircleExtended = LevelCircle(root.transform, LevelPack.Extended).gameObject;
            screen.instruction0 = Ui.Obj("Instruction0", screen.helpGroup.transform);
            screen.instruction1 = Ui.Obj("Instruction1", screen.helpGroup.transform);
            screen.instruction2 = Ui.Obj("Instruction2", screen.helpGroup.transform);
            screen.instruction3 = Ui.Obj("Instruction3", screen.helpGroup.transform);
            GameObject[] bars = new GameObject[5];
            // Five bars 40 units apart, centred on x 0: at -80, -40, 0, 40 and 80.
            for (int i = 0; i < 5; i++)
            {
                bars[i] = Ui.Obj("Bar" + i, root.transform, -80f + 40f * i, -220f);
                Ui.Sprite<tk2dSprite>(bars[i], "UI_Loadingbar_Off");
            }
            Ui.SpriteId("UI_Loadingbar_On");
            screen.bar0 = bars[0];
            screen.bar1 = bars[1];
            screen.bar2 = bars[2];
            screen.bar3 = bars[3];
            screen.bar4 = bars[4];
        }

        public static IngameOptionScreen OptionScreen(Transform parent, bool inMainMenu)
        {
            GameObject go = Ui.Obj("OptionScreen", parent);
            // The main menu gets the OptionScreen subclass. The cast below relies on this, so
            // inMainMenu and the component type must agree.
            IngameOptionScreen options = inMainMenu ? go.AddComponent<OptionScreen>() : go.AddComponent<IngameOptionScreen>();
            options.Title = Ui.Text("Title", go.transform, 0f, 200f).gameObject;
            options.FlipperMusic = Ui.Flipper("Music", go.transform, 0f, 140f);
            options.FlipperSound = Ui.Flipper("Sound", go.transform, 0f, 80f);
            options.FlipperPostResults = Ui.Flipper("Vibration", go.transform, 0f, 20f);
            options.ButtonSphero = Ui.Button("Sphero", go.transform, 0f, -90f);
            options.BtnCalibrateControls = Ui.Button("CalibrateControls", go.transform, 0f, -140f);
            options.BtnGoBack = Ui.Button("GoBack", go.transform, 0f, -200f);
            if (inMainMenu)
            {
                OptionScreen main = (OptionScreen)options;
                main.FlipperDifficulty = Ui.Flipper("Difficulty", go.transform, 0f, -40f);
                main.BtnFacebookConnect = Ui.Button("Facebook", go.transform, 0f, 240f);
            }
            // The Sphero screen is made under the same parent, next to the options screen rather
            // than inside it.
            options.SpheroConnectScreen = SpheroConnectScreen(parent);
            return options;
        }

        static SpheroConnectScreen SpheroConnectScreen(Transform parent)
        {
            GameObject go = Ui.Obj("SpheroConnectScreen", parent);
            SpheroConnectScreen screen = go.AddComponent<SpheroConnectScreen>();
            screen.Title = Ui.Text("Title", go.transform, 0f, 200f, "SPHERO");
            screen.SubTitle = Ui.Text("SubTitle", go.transform, 0f, 160f);
            screen.Instructions = Ui.Text("Instructions", go.transform, 0f, 120f);
            screen.ButtonSphero = Ui.Button("SpheroRobot", go.transform, 0f, 60f).GetComponent<SimpleButton>();
            screen.ButtonGoBack = Ui.Button("GoBack", go.transform, 0f, -200f, "GO BACK").GetComponent<SimpleButton>();
            // Starts with an empty list of robot buttons.
            screen.SpheroButtons = new List<SimpleButton>();
            screen.SpheroImage = Ui.Obj("SpheroImage", go.transform, 0f, -100f).transform;
            return screen;
        }

        public static CalibrateScreen CalibrateScreen(Transform parent)
        {
            GameObject go = Ui.Obj("CalibrateScreen", parent);
            CalibrateScreen screen = go.AddComponent<CalibrateScreen>();
            screen.Title = Ui.Text("Title", go.transform, 0f, 150f, "CALIBRATE").gameObject;
            screen.ButtonCalibrate = Ui.Button("Calibrate", go.transform, 0f, 0f, "CALIBRATE");
            screen.ButtonGoBack = Ui.Button("GoBack", go.transform, 0f, -200f, "GO BACK");
            return screen;
        }

        public static Alert Alert(Transform parent)
        {
            GameObject go = Ui.Obj("Alert", parent);
            Alert alert = go.AddComponent<Alert>();
            alert.lblTitle = Ui.Text("Title", go.transform, 0f, 100f).gameObject;
            alert.lblBody = Ui.Text("Body", go.transform, 0f, 40f).gameObject;
            alert.btn0 = Ui.Button("Yes", go.transform, 0f, -50f);
            alert.btn1 = Ui.Button("No", go.transform, 0f, -100f);
            return alert;
        }
    }
}
