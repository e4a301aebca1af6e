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
                default: Empty(name); break;
            }
        }

        /// <summary>
        /// A scene whose screen comes with a later part of the game: only its camera.
        /// </summary>
        static void Empty(string name)
        {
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
            OptionScreen(root.transform, true);
            CalibrateScreen(root.transform);
            Alert(root.transform);
        }

        public static IngameOptionScreen OptionScreen(Transform parent, bool inMainMenu)
        {
            GameObject go = Ui.Obj("OptionScreen", parent);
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

        static Alert Alert(Transform parent)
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
