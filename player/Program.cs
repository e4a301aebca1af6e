/*
 * Drives the game from typed commands rather than a real device. Main reads the flags, can start a
 * local settings server, then calls Start, which hooks the scene builders into Engine, loads the
 * main menu and runs one second of frames. Each console line then goes to Execute, which feeds
 * Input, the keyboard, dialogs, network or Sphero state and usually calls Run to advance simulated
 * time. Run and PrintEvents share two counters: the last scene name announced and how many metrics
 * events have been printed. Look and Tap both find each object's camera through CameraFor, so what
 * is listed can be tapped the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The Unity player's part: builds each scene the game loads, runs frames of simulated time and
    /// turns typed commands into input. Starts at the main menu.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Run advances time in steps of this size, so Run(1f) is 30 frames and Run(0.5f) is 15.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        const string Help =
            "commands: look | tap <object or text> | touch <x> <y> | fingers <n> | key <KeyCode> | tilt <x> <y> |\n" +
            "          type <text> | answer <button> | net on|off | pause | resume | wait <seconds> | quit |\n" +
            "          sphero on|off | sphero pair <name> | sphero fail | sphero tilt <x> <y> | sphero drop |\n" +
            "          video <part watched, 0 to 1>|off | interstitial on|off";

        /// <summary>
        /// Starts as null, so the first frame Run executes always prints the scene that loaded.
        /// </summary>
        static string _scene;
        /// <summary>
        /// Index into FlurryAgent.events of the first event not yet printed; it only grows, so each
        /// event is printed once.
        /// </summary>
        static int _events;

        public static int Main(string[] args)
        {
            // "-v" may appear anywhere among the arguments; it also makes the loop below print
            // metrics after each command.
            UnityEngine.Debug.verbose = Array.IndexOf(args, "-v") >= 0;
            int settings = Array.IndexOf(args, "--settings");
            // The flag is ignored when it is the last argument. It runs before Start, so the
            // game's first call home already goes to the local server.
            if (settings >= 0 && settings + 1 < args.Length) ServeSettings(args[settings + 1]);
            Start();
            // With a script piped in, each command is echoed, so the output reads as a transcript.
            bool echo = Console.IsInputRedirected;
            Console.WriteLine(Help);
            string line;
            // Stops on a quit request or at end of input, whichever comes first.
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Lines starting with '#' are comments in command scripts.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (echo) Console.WriteLine("> " + line);
                // Only FormatException and ArgumentException are reported and the loop goes on;
                // this covers bad numbers, unknown KeyCode names from Enum.Parse and Tap finding
                // nothing. Any other exception leaves Main.
                try
                {
                    Execute(line);
                    if (UnityEngine.Debug.verbose) PrintEvents();
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException)
                {
                    Console.WriteLine(e.Message);
                }
            }
            // Writes preferences once on the way out, after the loop ends for either reason.
            PlayerPrefs.Save();
            return 0;
        }

        /// <summary>
        /// Starts the local stand-in of the settings server with the settings in the file, and
        /// points the game's call home at it; a file "promos.json" beside it is served as well.
        /// </summary>
        static void ServeSettings(string file)
        {
            SettingsServer server = new SettingsServer(BuildSettings.Current.ServerSettingsSecret, System.IO.File.ReadAllText(file));
            // The promos file is looked up in the same directory as the settings file, resolved to
            // a full path first, so a relative path works too.
            string promos = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(file)), "promos.json");
            if (System.IO.File.Exists(promos)) server.Documents["/promos.json"] = System.IO.File.ReadAllText(promos);
            // The game's settings URL is replaced, so it fetches from this server, not from the
            // one in the build.
            BuildSettings.Current.ServerSettingsURL = server.CallHomeUrl;
        }

        /// <summary>
        /// Loads the first scene, as the player does on launch.
        /// </summary>
        public static void Start()
        {
            // Both hooks are set before the first load, so the main menu load can build its scene
            // and check that it exists.
            Engine.SceneBuilder = Scenes.Build;
            Engine.HasScene = Scenes.Has;
            Application.LoadLevel("MainMenu");
            Run(1f);
        }

        /// <summary>
        /// Runs frames for the given seconds, telling when the scene changes.
        /// </summary>
        public static void Run(float seconds)
        {
            // The 1E-4 margin stops float drift from adding an extra frame. For 1 second, t
            // reaches about 0.99999 after 30 frames, which is not below 0.9999, so exactly 30
            // frames run. It also stops early once quit is requested.
            for (float t = 0f; t < seconds - 1E-4f && !Engine.QuitRequested; t += FrameTime)
            {
                Engine.Frame(FrameTime);
                if (UnityEngine.Debug.verbose) PrintEvents();
                // Compared after every frame, so a scene change inside a long wait is reported at
                // the frame it happened.
                if (Application.loadedLevelName != _scene)
                {
                    _scene = Application.loadedLevelName;
                    Console.WriteLine("[scene " + _scene + "]");
                }
            }
        }

        /// <summary>
        /// Each metrics event recorded since the last call, with its parameters, one line each.
        /// </summary>
        static void PrintEvents()
        {
            for (; _events < FlurryAgent.events.Count; _events++)
            {
                FlurryEvent e = FlurryAgent.events[_events];
                StringBuilder b = new StringBuilder("[metrics ").Append(e);
                if (e.parameters != null)
                {
                    // Parameters are printed as key=value after the event's own text, in the
                    // dictionary's order.
                    foreach (KeyValuePair<string, string> p in e.parameters) b.Append(' ').Append(p.Key).Append('=').Append(p.Value);
                }
                Console.WriteLine(b.Append(']'));
            }
        }

        public static void Execute(string line)
        {
            // Split at the first space only, so the argument keeps its spaces, as in "tap MAIN
            // MENU".
            string[] parts = line.Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0])
            {
                case "look":
                    Console.Write(Look());
                    break;
                case "tap":
                    Tap(arg);
                    Run(1f);
                    break;
                case "touch":
                    string[] at = arg.Split(' ');
                    // Coordinates are given on a 320 by 480 grid and scaled to the real screen;
                    // "touch 160 240" hits the centre at any resolution.
                    Input.Tap(new Vector2(float.Parse(at[0], CultureInfo.InvariantCulture) * Screen.width / 320f, float.Parse(at[1], CultureInfo.InvariantCulture) * Screen.height / 480f));
                    Run(1f);
                    break;
                case "fingers":
                    // n fingers are placed at the screen centre, each 20 pixels right of the last.
                    // They are held for half a second, then released by Hold with no fingers, and
                    // another half second runs so the release is seen.
                    Vector2[] fingers = new Vector2[int.Parse(arg)];
                    for (int i = 0; i < fingers.Length; i++) fingers[i] = new Vector2(Screen.width / 2f + 20f * i, Screen.height / 2f);
                    Input.Hold(fingers);
                    Run(0.5f);
                    Input.Hold();
                    Run(0.5f);
                    break;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    Run(1f);
                    break;
                case "tilt":
                    string[] xy = arg.Split(' ');
                    float x = float.Parse(xy[0], CultureInfo.InvariantCulture), y = float.Parse(xy[1], CultureInfo.InvariantCulture);
                    // z is chosen so the vector has length 1, like gravity alone: x 0.6, y 0 gives
                    // z -0.8. When x²+y² is over 1, the Max clamps z to 0. No frames run here, so
                    // the tilt takes effect on the next command that runs frames.
                    Input.acceleration = new Vector3(x, y, -Mathf.Sqrt(Mathf.Max(0f, 1f - x * x - y * y)));
                    break;
                case "type":
                    if (TouchScreenKeyboard.current == null) Console.WriteLine("no keyboard is open");
                    else TouchScreenKeyboard.current.Type(arg);
                    Run(1f);
                    break;
                case "answer":
                    if (!NativeDialogs.Answer(int.Parse(arg))) Console.WriteLine("no such dialog button");
                    Run(1f);
                    break;
                case "net":
                    // Any argument other than "off" makes the network reachable.
                    Application.internetReachability = arg == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    break;
                case "pause":
                    Engine.Pause(true);
                    break;
                case "resume":
                    Engine.Pause(false);
                    Run(1f);
                    break;
                case "sphero":
                    Sphero(arg);
                    Run(0.2f);
                    break;
                case "video":
                    VungleAndroid.videoAvailable = arg != "off";
                    // "off" only marks video as unavailable; any other argument must be a number,
                    // clamped to 0..1, so "1.5" counts as watched to the end.
                    if (VungleAndroid.videoAvailable) VungleAndroid.watchedFraction = Mathf.Clamp01(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "interstitial":
                    // Any argument other than "off" makes interstitials available.
                    Chartboost.adsAvailable = arg != "off";
                    break;
                case "wait":
                    Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }

        /// <summary>
        /// The Sphero robot, a device the player holds: Bluetooth, pairing, a failing connection,
        /// the robot's tilt (one accelerometer frame) and the robot dropping out.
        /// </summary>
        static void Sphero(string arg)
        {
            // Same first-space split as Execute; for "pair" the rest is the robot's name and may
            // contain spaces.
            string[] parts = arg.Split(new[] { ' ' }, 2);
            string rest = parts.Length > 1 ? parts[1] : string.Empty;
            switch (parts[0])
            {
                case "on":
                case "off":
                    SpheroProvider.SetAdapterEnabled(parts[0] == "on");
                    break;
                case "pair":
                    SpheroProvider.AddPairedRobot(rest);
                    break;
                case "fail":
                    SpheroProvider.FailNextConnection();
                    break;
                case "tilt":
                    string[] xy = rest.Split(' ');
                    // The third axis is fixed at -1, so only x and y are set by the command. A
                    // false return means no robot is streaming.
                    if (!SpheroProvider.SendAccelerometer(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), -1f))
                        Console.WriteLine("no robot is streaming");
                    break;
                case "drop":
                    // Dropping takes no robot name and passes null.
                    SpheroProvider.SendDisconnect(null);
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }

        /// <summary>
        /// An object counts as visible only when its position lies inside the viewport of its own
        /// camera and between that camera's clip planes. Objects with no camera never count.
        /// </summary>
        static bool Visible(GameObject go)
        {
            Camera cam = CameraFor(go.transform);
            if (cam == null) return false;
            Vector3 v = cam.WorldToViewportPoint(go.transform.position);
            return v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f && v.z >= cam.nearClipPlane && v.z <= cam.farClipPlane;
        }

        /// <summary>
        /// The camera that shows this object: one on it or above it, or beside it under a common
        /// parent (the HUD's camera), else the main camera (the level's, for the course); none
        /// while that is off.
        /// </summary>
        static Camera CameraFor(Transform t)
        {
            // Walks from the object up to the root. At each level it checks the transform itself
            // and then its direct children, so a camera that is a sibling of an ancestor is found
            // before Camera.main. Disabled cameras are skipped.
            for (Transform p = t; p != null; p = p.parent)
            {
                if (p.camera != null && p.camera.enabled) return p.camera;
                foreach (Transform child in p)
                {
                    if (child.camera != null && child.camera.enabled) return child.camera;
                }
            }
            return Camera.main;
        }

        /// <summary>
        /// What is on screen: texts, buttons and named sprites, and any dialog waiting.
        /// </summary>
        public static string Look()
        {
            StringBuilder b = new StringBuilder();
            foreach (GameObject go in Engine.Objects)
            {
                // Inactive objects and objects outside their camera's view are left out of the
                // listing and cannot be matched by text in Find.
                if (!go.activeInHierarchy || !Visible(go)) continue;
                List<string> parts = new List<string>();
                SimpleButton button = go.GetComponent<SimpleButton>();
                Transform parent = go.transform.parent;
                // Children of a button get no line of their own, because the button's line below
                // already gathers the texts under it.
                if (parent != null && parent.GetComponent<SimpleButton>() != null) continue;
                // A button is marked only while its script is enabled and its renderer, if it has
                // one, is shown.
                if (button != null && button.enabled && (go.renderer == null || go.renderer.enabled)) parts.Add("[button]");
                // A button lists texts from its whole subtree; any other object lists only its own
                // text meshes.
                foreach (tk2dTextMesh text in button != null ? go.GetComponentsInChildren<tk2dTextMesh>() : go.GetComponents<tk2dTextMesh>())
                {
                    if (text.renderer.enabled && text.text.Trim().Length > 0) parts.Add("\"" + text.text.Replace("\n", " ") + "\"");
                }
                tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
                tk2dSpriteDefinition def = sprite == null ? null : sprite.GetCurrentSpriteDef();
                // The sprite name is shown only when the object has no button mark or text, so
                // labelled objects are not cluttered.
                if (def != null && go.renderer.enabled && parts.Count == 0) parts.Add("<" + def.name + ">");
                // Each line is "  name" followed by its parts; objects with nothing to show are
                // left out.
                if (parts.Count > 0) b.Append("  ").Append(go.name).Append(' ').Append(string.Join(" ", parts)).Append('\n');
            }
            if (World.vessel != null)
            {
                Vector3 at = World.vessel.transform.position;
                // The vessel's x and z are printed, rounded to whole units, with the invariant
                // culture so decimals never depend on locale.
                b.Append(string.Format(CultureInfo.InvariantCulture, "  vessel at ({0:F0}, {1:F0}) lives {2} orbs {3} shield {4}\n", at.x, at.z, Vessel.Lives, Vessel.Orbs, World.vessel.shield));
            }
            foreach (ParallaxLayer layer in UnityEngine.Object.FindObjectsOfType<ParallaxLayer>())
            {
                CombineChildren tiles = layer.GetComponentInChildren<CombineChildren>();
                // A layer is listed only while its combined tiles' material alpha is below 1, that
                // is, while it is fading.
                if (tiles != null && tiles.renderer != null && tiles.renderer.sharedMaterial.color.a < 1f)
                    b.Append(string.Format(CultureInfo.InvariantCulture, "  layer {0} faded to {1:F2}\n", layer.name, tiles.renderer.sharedMaterial.color.a));
            }
            NativeDialogs.Dialog dialog = NativeDialogs.Current;
            // The dialog's buttons are shown in order in brackets, as they are listed in the
            // dialog.
            if (dialog != null) b.Append("  dialog: ").Append(dialog.title).Append(" [").Append(string.Join("] [", dialog.buttons)).Append("]\n");
            return b.ToString();
        }

        /// <summary>
        /// A finger on the object of that name, or on the button showing that text, through the
        /// camera that sees it.
        /// </summary>
        public static void Tap(string target)
        {
            Collider c = Find(target);
            // Thrown as ArgumentException so Main prints the message and keeps reading commands.
            if (c == null) throw new ArgumentException("nothing to tap called " + target);
            Camera cam = CameraFor(c.transform);
            // The tap lands on the screen point of the collider's bounds centre, as seen by the
            // object's own camera.
            Vector3 screen = cam.WorldToScreenPoint(c.bounds.center);
            Input.Tap(new Vector2(screen.x, screen.y));
        }

        static Collider Find(string target)
        {
            // First pass is an exact, case-sensitive name match on an active object with an
            // enabled collider. The first one in Engine.Objects order wins, whether or not it is
            // on screen.
            foreach (GameObject go in Engine.Objects)
            {
                if (go.activeInHierarchy && go.name == target && go.collider != null && go.collider.enabled) return go.collider;
            }
            // Second pass matches visible text, trimmed and compared without case. From the text
            // it walks up to the first enabled collider, so a button's label finds the button.
            // Text with no collider above it is passed over.
            foreach (GameObject go in Engine.Objects)
            {
                tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
                if (!go.activeInHierarchy || text == null || !Visible(go) || !string.Equals(text.text.Trim(), target, StringComparison.OrdinalIgnoreCase)) continue;
                for (Transform t = go.transform; t != null; t = t.parent)
                {
                    if (t.collider != null && t.collider.enabled) return t.collider;
                }
            }
            return null;
        }
    }
}
