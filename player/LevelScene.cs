/*
 * Builds a playable level scene entirely in code: a World object that loads the level at runtime,
 * an orthographic top-down camera, a HUD with its menu screens, an object pool and a LevelAssets
 * table of prefabs looked up by name. Build makes each of these in turn as root objects. Almost
 * every prefab comes from Prefab<T>, which adds the component, runs a build callback on it and
 * returns it. Pool and Assets collect their entries through a local add delegate. The same
 * delegate goes to EnemyAssets and ModeAssets so their entries join the same list, and the array
 * is taken only after all of them have added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// A level scene: the world, its camera, the HUD, the object pool and the level assets the
    /// loader instantiates by name. The level itself comes from the level data in Resources.
    /// </summary>
    public static class LevelScene
    {
        /// <summary>
        /// The World is given its level number, runtime-loading flag and map height before any
        /// other scene object is made; the rest are separate roots with no parent.
        /// </summary>
        public static void Build(int levelNum)
        {
            GameObject worldObject = Ui.Obj("!World", null);
            World world = worldObject.AddComponent<World>();
            world.LevelNum = levelNum;
            world.LoadLevelAtRuntime = true;
            world.MapHeight = MapHeight(levelNum);
            MainCamera();
            Hud();
            Ui.Obj("Tiles", null);
            Pool();
            Assets();
        }

        /// <summary>
        /// The level's height in tiles, as the level's tilemap gives it.
        /// </summary>
        static int MapHeight(int levelNum)
        {
            // The first 16-bit value of the tilemap header is read and dropped, and the second is
            // returned; header values 20 and 150 give a height of 150.
            DataInputStream tiles = DataStreamManager.LoadResourceStream(UserSettings.I.GetSceneName(levelNum) + "-main.tilemap", 256);
            tiles.ReadUInt16();
            return tiles.ReadUInt16();
        }

        static void MainCamera()
        {
            // The camera sits at y 391 and is turned 90 degrees about x, so it looks straight down
            // at the level plane.
            GameObject go = Ui.Obj("Main Camera", null, 0f, 391f, 0f);
            go.tag = "MainCamera";
            go.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            Camera cam = go.AddComponent<Camera>();
            cam.orthographic = true;
            // An orthographic size of 240 is half the view height, so the camera shows 480 world
            // units from top to bottom.
            cam.orthographicSize = 240f;
            // With near 0 and far 1000 from y 391 looking down, anything between y 391 and y -609
            // is drawn.
            cam.nearClipPlane = 0f;
            cam.farClipPlane = 1000f;
            CameraFollow follow = go.AddComponent<CameraFollow>();
            // Both are children of the main camera, so they move with it as CameraFollow moves the
            // camera.
            follow.LightCamera = Ui.Obj("LightCamera", go.transform).AddComponent<Camera>();
            follow.RenderedLight = Ui.Obj("RenderedLight", go.transform).AddComponent<MeshRenderer>();
            follow.RenderedLight.sharedMaterial = new Material((Shader)null);
        }

        /// <summary>
        /// The HUD sits far from the level, under its own camera.
        /// </summary>
        static void Hud()
        {
            GameObject go = Ui.Obj("Hud", null, 10000f, 0f, 0f);
            Ui.Camera("Hud Camera", go.transform, false);
            Hud hud = go.AddComponent<Hud>();
            // Positions are relative to the HUD root: lives text at x 120 with its icon at 140,
            // orbs text at -100 with its icon at -140, all at y 220.
            hud.GfxTextLives = Ui.Text("Lives", go.transform, 120f, 220f).gameObject;
            hud.GfxTextOrbs = Ui.Text("Orbs", go.transform, -100f, 220f).gameObject;
            hud.GfxIconLives = Ui.Obj("LivesIcon", go.transform, 140f, 220f);
            Ui.Sprite<tk2dSprite>(hud.GfxIconLives, "UI_Lives");
            hud.GfxIconLifeOrb = Ui.Obj("OrbIcon", go.transform, -140f, 220f);
            Ui.Sprite<tk2dSprite>(hud.GfxIconLifeOrb, "UI_LifeOrb");
            hud._optionScreen = Scenes.OptionScreen(go.transform, false);
            hud._calibrateScreen = Scenes.CalibrateScreen(go.transform);
            hud.confirmScreen = Confirm(go.transform);
            // Button names fill btn0 to btn3 in the order given, from the top of the screen down.
            PauseScreen pause = Screen<PauseScreen>("PauseScreen", go.transform, "Resume", "PauseOptions", "Restart", "PauseMainMenu");
            GameOverScreen gameOver = Screen<GameOverScreen>("GameOverScreen", go.transform, "GetLives", "GameOverMainMenu", "Continue", "Retry");
            gameOver.CountdownLabel = Ui.Text("Countdown", gameOver.transform, 0f, 140f).GetComponent<tk2dTextMesh>();
            gameOver.Description = Ui.Text("Description", gameOver.transform, 0f, 170f).GetComponent<tk2dTextMesh>();
            RemoveAdsScreen removeAds = Screen<RemoveAdsScreen>("RemoveAdsScreen", go.transform, "BuyRemoveAds", "Play");
            removeAds.Description = Ui.Text("Description", removeAds.transform, 0f, 170f).GetComponent<tk2dTextMesh>();
        }

        /// <summary>
        /// The title is placed at y 200 and the buttons step down by 50: 60, 10, -40, -90. At least
        /// two button names are required, because buttons[1] is indexed unconditionally, so fewer
        /// throws IndexOutOfRangeException. Names past the fourth are ignored. With two names, as
        /// for RemoveAdsScreen, btn2 and btn3 are left unset.
        /// </summary>
        static T Screen<T>(string name, Transform parent, params string[] buttons) where T : SimpleScreen
        {
            GameObject go = Ui.Obj(name, parent);
            T screen = go.AddComponent<T>();
            screen.lblTitle = Ui.Text("Title", go.transform, 0f, 200f).gameObject;
            screen.btn0 = Ui.Button(buttons[0], go.transform, 0f, 60f);
            screen.btn1 = Ui.Button(buttons[1], go.transform, 0f, 10f);
            if (buttons.Length > 2) screen.btn2 = Ui.Button(buttons[2], go.transform, 0f, -40f);
            if (buttons.Length > 3) screen.btn3 = Ui.Button(buttons[3], go.transform, 0f, -90f);
            return screen;
        }

        /// <summary>
        /// Built apart from Screen&lt;T&gt; because its layout differs: the title is at y 100 and
        /// only Yes (-50) and No (-100) are made.
        /// </summary>
        static ConfirmScreen Confirm(Transform parent)
        {
            GameObject go = Ui.Obj("ConfirmScreen", parent);
            ConfirmScreen confirm = go.AddComponent<ConfirmScreen>();
            confirm.lblTitle = Ui.Text("Title", go.transform, 0f, 100f).gameObject;
            confirm.btn0 = Ui.Button("Yes", go.transform, 0f, -50f);
            confirm.btn1 = Ui.Button("No", go.transform, 0f, -100f);
            return confirm;
        }

        static void Pool()
        {
            // The pool root is at y 1000, behind the main camera at y 391 looking down, so it lies
            // outside that camera's view.
            GameObject go = Ui.Obj("!ObjectPool", null, 0f, 1000f, 0f);
            ObjectPool pool = go.AddComponent<ObjectPool>();
            List<ObjectPool.ObjectPoolEntry> entries = new List<ObjectPool.ObjectPoolEntry>();
            // Each call appends one prefab with the number of copies to make; entries keep the
            // order of the add calls.
            System.Action<Entity, int> add = (prefab, count) => entries.Add(new ObjectPool.ObjectPoolEntry { Prefab = prefab, Count = count });
            add(TextPrefab<TextMessage>("TextMessage", p =>
            {
                p.GfxFlare = Ui.Animated(Ui.Obj("Flare", p.transform), "TextFlare", "TextFlareRed");
                p.GfxGlow = Ui.Animated(Ui.Obj("Glow", p.transform), "TextGlow", "TextGlowRed");
            }), 2);
            add(TextPrefab<TextEntity>("TextEntity", null), 5);
            add(TextPrefab<TextAttachedEntity>("TextAttachedEntity", null), 2);
            add(TextPrefab<ShieldMessage>("ShieldMessage", null), 2);
            add(TextPrefab<ShieldMessageDown>("ShieldMessageDown", null), 2);
            add(Effect<Shockwave>("Shockwave", "Shockwave", "ShockwaveBig", "ShockwaveBlue", "ShockwaveRed", "ShockwaveGreen"), 5);
            add(Effect<Blast>("Blast", "Blast"), 3);
            add(Effect<WaterSplashEntity>("WaterSplash", "WaterSplash"), 2);
            add(Effect<ExplosionEntity>("Explosion", "Explosion"), 3);
            add(Prefab<Particle>("Particle", p =>
            {
                Ui.Animated(Ui.Obj("Sprite", p.transform), "Particle", "Particle-blue", "Particle-green", "Particle-deathexplosion", "Particle2", "Particle_explosion",
                    "Particle-red", "Particle_debris1", "Particle_debris2", "Particle_debris3", "Particle_sparks");
                p.lightEntity = Ui.Light(p.transform);
            }), 5);
            add(Prefab<Waypoint>("Waypoint", p => Ui.Sprite<tk2dSprite>(Ui.Obj("Arrow", p.transform), "Waypoint")), 3);
            add(Prefab<VesselBullet>("VesselBullet", p =>
            {
                Ui.Animated(Ui.Obj("Sprite", p.transform), "VesselBulletred", "VesselBulletblue", "VesselBulletgreen");
                p.lightEntity = Ui.Light(p.transform);
            }), 1);
            add(Prefab<VesselNormalSpawnEntity>("VesselNormalSpawnEntity", null), 1);
            add(Prefab<VesselMatrixSpawnEntity>("VesselMatrixSpawnEntity", p =>
            {
                p.GfxSprite = Ui.Obj("Sprite", p.transform);
                Ui.Sprite<tk2dSprite>(p.GfxSprite, "VesselMatrix");
            }), 1);
            add(Prefab<VesselMatrixDespawnEntity>("VesselMatrixDespawnEntity", null), 1);
            add(Prefab<VesselFadeoutDespawnEntity>("VesselFadeoutDespawnEntity", null), 1);
            // EnemyAssets and ModeAssets append through the same delegate, so this must happen
            // before the list is copied to an array below.
            EnemyAssets.AddToPool(add);
            ModeAssets.AddToPool(add);
            pool.Entries = entries.ToArray();
        }

        /// <summary>
        /// The component is captured inside the Ui.Prefab callback and returned afterwards, so it
        /// stays null if that callback is not run. Because build runs after AddComponent, it can
        /// use the component's transform and gameObject. ModeAssets builds its prefabs through this
        /// method as well.
        /// </summary>
        public static T Prefab<T>(string name, System.Action<T> build) where T : Component
        {
            T component = null;
            Ui.Prefab(name, go =>
            {
                component = go.AddComponent<T>();
                if (build != null) build(component);
            });
            return component;
        }

        /// <summary>
        /// The tk2dTextMesh is added before build runs, so a build callback can rely on the text
        /// mesh already being there.
        /// </summary>
        static T TextPrefab<T>(string name, System.Action<T> build) where T : Entity
        {
            return Prefab<T>(name, p =>
            {
                p.gameObject.AddComponent<tk2dTextMesh>();
                if (build != null) build(p);
            });
        }

        /// <summary>
        /// Every clip name goes to one animated child called "Sprite" under the prefab.
        /// </summary>
        static T Effect<T>(string name, params string[] clips) where T : Entity
        {
            return Prefab<T>(name, p => Ui.Animated(Ui.Obj("Sprite", p.transform), clips));
        }

        /// <summary>
        /// The prefabs the level loader asks LevelAssets for, by name. The loader turns entities to
        /// face down, so an entity's local y points along the level (world z) and its local z is
        /// the height of its colliders.
        /// </summary>
        static void Assets()
        {
            LevelAssets assets = Ui.Obj("!LevelAssets", null).AddComponent<LevelAssets>();
            List<LevelAssets.AssetEntry> list = new List<LevelAssets.AssetEntry>();
            // The key is Component.name, which in Unity is the name of the component's game
            // object. The prefab is stored as its transform.
            System.Action<Component> add = c => list.Add(new LevelAssets.AssetEntry { Name = c.name, Prefab = c.transform });
            add(Prefab<ParallaxLayer>("ParallaxLayer", null));
            add(Prefab<tk2dSprite>("tileset_main", p =>
            {
                p.collection = new tk2dSpriteCollectionData { name = "tileset_main" };
                p.renderer.sharedMaterial = new Material((Shader)null);
            }));
            add(Prefab<Transform>("MissingEntity", null));
            add(Vessel());
            add(Prefab<LifeOrb>("LifeOrbEntity", p =>
            {
                Ui.Trigger<SphereCollider>(p.gameObject).radius = 16f;
                Ui.Animated(Ui.Obj("Sprite", p.transform), "LifeOrb");
            }));
            add(Prefab<SuperLifeOrb>("SuperLifeOrbEntity", p =>
            {
                Ui.Trigger<SphereCollider>(p.gameObject).radius = 20f;
                Ui.Animated(Ui.Obj("Sprite", p.transform), "SuperLifeOrb");
            }));
            add(Prefab<Checkpoint>("CheckpointEntity", p =>
            {
                // The checkpoint's trigger box is 320 wide, 32 along the level and 256 high. Its
                // shield child, 40 up the level, carries its own 16-radius trigger and the Shield
                // component.
                Ui.Trigger<BoxCollider>(p.gameObject).size = new Vector3(320f, 32f, 256f);
                Ui.SpriteChild("Sprite", p.transform, "Checkpoint");
                GameObject shield = Ui.Obj("Shield", p.transform, 0f, 40f, 0f);
                Ui.Sprite<tk2dSprite>(shield, "Shield");
                Ui.Trigger<SphereCollider>(shield).radius = 16f;
                shield.AddComponent<Shield>();
            }));
            add(Prefab<Mainframe>("MainframeEntity", p =>
            {
                Ui.Trigger<BoxCollider>(p.gameObject).size = new Vector3(192f, 400f, 256f);
                Ui.Sprite<tk2dSprite>(Ui.Obj("Sprite", p.transform), "Mainframe");
            }));
            add(Prefab<Door>("DoorEntity", p =>
            {
                // The collider is added directly rather than through Ui.Trigger, and a new
                // BoxCollider is not a trigger, so the closed door blocks movement.
                p.gameObject.AddComponent<BoxCollider>().size = new Vector3(64f, 64f, 256f);
                Ui.Animated(Ui.Obj("Sprite", p.transform), "DoorOpen");
            }));
            add(LaserDoor("LaserDoorEntity", false));
            add(LaserDoor("LaserDoorVerticalEntity", true));
            add(Prefab<Puck>("PuckEntity", p =>
            {
                // The puck gets a tag, a body and a solid 16-radius sphere, so it collides
                // physically instead of only reporting overlaps.
                p.tag = Constants.TagPuck;
                Ui.Body(p.gameObject, false);
                p.gameObject.AddComponent<SphereCollider>().radius = 16f;
                Ui.Sprite<tk2dSprite>(Ui.Obj("Sprite", p.transform), "puck/0");
            }));
            add(Prefab<PuckSlot>("PuckSlotEntity", p =>
            {
                Ui.Trigger<SphereCollider>(p.gameObject).radius = 32f;
                Ui.Sprite<tk2dSprite>(Ui.Obj("Sprite", p.transform), "puck/0");
                Ui.SpriteId("puck/1");
            }));
            add(Prefab<HUDMessageEntity>("HUDMessageEntity", null));
            add(Prefab<VesselBulletActivatorEntity>("VesselBulletActivatorEntity", p => Ui.Trigger<BoxCollider>(p.gameObject).size = new Vector3(64f, 64f, 256f)));
            EnemyAssets.Add(add);
            ModeAssets.Add(add);
            assets.Assets = list.ToArray();
        }

        /// <summary>
        /// The vertical flag swaps the box between 16 by 64 and 64 by 16, and suffixes every clip
        /// name: vertical gives "LaserDoorRedVertical", horizontal the bare "LaserDoorRed".
        /// </summary>
        static LaserDoor LaserDoor(string name, bool vertical)
        {
            return Prefab<LaserDoor>(name, p =>
            {
                p.isVertical = vertical;
                p.gameObject.AddComponent<BoxCollider>().size = vertical ? new Vector3(16f, 64f, 256f) : new Vector3(64f, 16f, 256f);
                string postfix = vertical ? "Vertical" : "";
                Ui.Animated(Ui.Obj("Sprite", p.transform), "LaserDoorRed" + postfix, "LaserDoorGreen" + postfix, "LaserDoorBlue" + postfix, "LaserDoorOpen" + postfix);
            });
        }

        /// <summary>
        /// The puck, shield and energy graphics hang under one Gfx child, so moving or hiding Gfx
        /// affects all three. The tag, layer, body, collider and light stay on the root.
        /// </summary>
        static StandardVessel Vessel()
        {
            return Prefab<StandardVessel>("StandardVesselEntity", v =>
            {
                GameObject go = v.gameObject;
                go.tag = Constants.TagPlayer;
                go.layer = Constants.LayerVessel;
                Ui.Body(go, false);
                go.AddComponent<SphereCollider>().radius = 20f;
                v.Gfx = Ui.Obj("Gfx", go.transform);
                v.GfxPuck = Ui.Obj("Puck", v.Gfx.transform);
                Ui.Animated(v.GfxPuck, "VesselNormal", "VesselExpert", "VesselMatrix", "VesselJump");
                v.GfxShield = Ui.Obj("Shield", v.Gfx.transform);
                Ui.Animated(v.GfxShield, "Shield");
                v.GfxEnergy = Ui.Obj("Energy", v.Gfx.transform);
                Ui.Animated(v.GfxEnergy, "EnergyRed", "EnergyBlue", "EnergyGreen");
                v.lightEntity = Ui.Light(go.transform);
            });
        }
    }
}
