using System;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The level prefabs for the Starfighter and Matrix modes and the level mechanics, by the names the level loader and the pools ask for.
    /// Placed entities face down (see LevelScene.Assets): local y points up the level, local z is
    /// collider height. What the game makes itself outside the loader (the Matrix chasers, the
    /// boss's end morph, the pools' objects) sits in an unturned frame.
    /// </summary>
    public static class ModeAssets
    {
        const float Height = Constants.ColliderHeight;

        /// <summary>
        /// Adds the prefabs the loader instantiates by name (see LevelScene.Assets).
        /// </summary>
        public static void Add(Action<Component> add)
        {
            // The project's script execution order: a treadmill's push is taken up by the vessel's
            // movement in the same physics step, so treadmills run before the default scripts.
            Engine.ExecutionOrder[typeof(Treadmill)] = -100;

            // Starfighter mode
            add(LevelScene.Prefab<StarfighterVesselRespawnEntity>("StarfighterVesselRespawnEntity", null));
            add(LevelScene.Prefab<StarfighterBackgroundEntity>("StarfighterBackgroundEntity", b => Ui.SpriteChild("Sprite", b.transform, "starfighter_background")));
            add(LevelScene.Prefab<StarfighterShieldPickupEntity>("StarfighterShieldPickupEntity", p =>
            {
                Ui.Trigger<SphereCollider>(p.gameObject).radius = 16f;
                Ui.SpriteChild("Sprite", p.transform, "starfighter_shield_pickup");
            }));
            add(WeaponsPickup());
            add(ShooterBoss());
            add(LevelScene.Prefab<ShooterCameraStopperEntity>("ShooterCameraStopperEntity", null));
            add(LevelScene.Prefab<ShooterEnemyWaveEntity>("ShooterEnemyWaveEntity", null));
            add(LevelScene.Prefab<MagnetVesselSlotEntity>("MagnetVesselSlotEntity", s =>
            {
                Ui.Trigger<SphereCollider>(s.gameObject).radius = 32f;
                Ui.SpriteChild("Sprite", s.transform, "magnetslot");
            }));

            // Matrix mode
            add(LevelScene.Prefab<MatrixChaserSpawn>("MatrixChaserSpawnPointEntity", s => s.MatrixChaserPrefab = MatrixChaser()));

            // Mechanics
            add(MovingObstacle("MovingObstacleEntity", false));
            add(MovingObstacle("MovingObstacleVerticalEntity", true));
            add(FlipFloor());
            add(Treadmill());
            add(IntroShuttle());
            add(OutroShuttle());
            add(ElectroPuck());
            add(LevelScene.Prefab<LargeBushEntity>("LargeBushEntity", b => Ui.SpriteChild("Sprite", b.transform, "largebush")));

            // Flag listeners and effects
            add(LevelScene.Prefab<LayerFaderEntity>("LayerFaderEntity", null));
            add(LevelScene.Prefab<LayerToggleEntity>("LayerToggleEntity", null));
            add(LevelScene.Prefab<MusicPlayerEntity>("MusicPlayerEntity", null));
            // The darkness ignores the turning off of kept-alive entities, being one of them; kept
            // alive, it is awake to register itself before play begins.
            add(LevelScene.Prefab<DarknessEntity>("DarknessEntity", d => d.keepalive = true));
            add(LevelScene.Prefab<LightEntity>("LightEntity", l => Ui.Sprite<tk2dSprite>(l.gameObject, "Light")));
            add(LevelScene.Prefab<LightConeEntity>("LightConeEntity", l => Ui.SpriteChild("Cone", l.transform, "lightcone")));
            add(LevelScene.Prefab<FlareEntity>("FlareEntity", f =>
            {
                Ui.SpriteChild("Flare", f.transform, "flare");
                f.Streak = Ui.SpriteChild("Streak", f.transform, "flare_streak");
            }));
            add(LevelScene.Prefab<AnimatedCameraEntity>("AnimatedCameraEntity", c => Ui.Body(c.gameObject, true)));
            add(LevelScene.Prefab<DisableAlwaysAliveAndKeepaliveEntity>("DisableAlwaysAliveAndKeepaliveEntity",
                d => Ui.Trigger<BoxCollider>(d.gameObject).size = new Vector3(64f, 64f, Height)));
        }

        /// <summary>
        /// Adds the prefabs the ObjectPool hands out, with how many to make.
        /// </summary>
        public static void AddToPool(Action<Entity, int> add)
        {
            add(Starfighter(), 1);
            // As many bullets as StarfighterVesselRespawnEntity asks the pool for; a moving trigger
            // carries a kinematic body, or it would touch no other trigger.
            add(LevelScene.Prefab<StarfighterBulletEntity>("StarfighterBulletEntity", b =>
            {
                b.tag = Constants.TagBullet;
                Ui.Body(b.gameObject, true);
                Ui.Trigger<SphereCollider>(b.gameObject).radius = 4f;
                Ui.SpriteChild("Sprite", b.transform, "starfighter_bullet");
            }), 14);
            add(WeaponsPickup(), 2);
            // The shots the waves' enemies fire at the ship: a trigger on a kinematic body.
            add(LevelScene.Prefab<ShooterEnemyBulletEntity>("ShooterEnemyBulletEntity", b =>
            {
                Ui.Body(b.gameObject, true);
                Ui.Trigger<SphereCollider>(b.gameObject).radius = 4f;
                Ui.SpriteChild("Sprite", b.transform, "shooter_enemy_bullet");
            }), 10);
        }

        /// <summary>
        /// The ship of the Starfighter mode, from the pool: a trigger on a kinematic body (it is
        /// placed, not pushed), its 13 banking frames, the thrust and the shield (off until the
        /// ship gives it), and the Matrix form it takes at the end. Gfx and GfxPuck are what blinks.
        /// </summary>
        static StarfighterVesselEntity Starfighter()
        {
            Ui.Frames("starfighter/", 13);
            return LevelScene.Prefab<StarfighterVesselEntity>("StarfighterVesselEntity", s =>
            {
                s.tag = Constants.TagPlayer;
                Ui.Body(s.gameObject, true);
                Ui.Trigger<SphereCollider>(s.gameObject).radius = 16f;
                s.sprite = Ui.SpriteChild("Sprite", s.transform, "starfighter/6");
                s.thrustSprite = Ui.SpriteChild("Thrust", s.transform, "starfighter_thrust");
                s.shieldSprite = Ui.SpriteChild("Shield", s.transform, "starfighter_shield");
                s.shieldSprite.renderer.enabled = false;
                s.matrixSprite = Ui.SpriteChild("Matrix", s.transform, "starfighter_matrix");
                s.Gfx = s.sprite.gameObject;
                s.GfxPuck = s.thrustSprite.gameObject;
            });
        }

        /// <summary>
        /// A pickup placed by the level, or handed out by the pool it goes back to once taken.
        /// </summary>
        static StarfighterWeaponsPickupEntity WeaponsPickup()
        {
            Ui.Frames("starfighterweapons_pickup/", 16);
            return LevelScene.Prefab<StarfighterWeaponsPickupEntity>("StarfighterWeaponsPickupEntity", p =>
            {
                Ui.Trigger<SphereCollider>(p.gameObject).radius = 16f;
                p.TwirlSprite = Ui.SpriteChild("Twirl", p.transform, "starfighterweapons_twirl");
                p.Sprite = Ui.SpriteChild("Sprite", p.transform, "starfighterweapons_pickup/0");
            });
        }

        /// <summary>
        /// The boss stays in the world when beaten (the Starfighter morphs over it), and leaves its
        /// end morph: a sprite of its own that fades in.
        /// </summary>
        static ShooterBoss ShooterBoss()
        {
            EndMorph morph = LevelScene.Prefab<EndMorph>("EndMorph", m => m.sprite = Ui.SpriteChild("Sprite", m.transform, "shooterboss_endmorph"));
            return LevelScene.Prefab<ShooterBoss>("ShooterBoss", b =>
            {
                Ui.Body(b.gameObject, true);
                Ui.Trigger<SphereCollider>(b.gameObject).radius = 64f;
                Ui.SpriteChild("Sprite", b.transform, "shooterboss");
                b.removeFromWorldOnDeath = false;
                b.EndMorphPrefab = morph;
            });
        }

        /// <summary>
        /// A chaser the spawn point instantiates: a trigger on a kinematic body, standing up in the
        /// unturned frame. Its sprite has a mesh, which the distortion the spawn point gives it
        /// wobbles.
        /// </summary>
        static GameObject MatrixChaser()
        {
            return LevelScene.Prefab<MatrixChaser>("MatrixChaser", c =>
            {
                Ui.Body(c.gameObject, true);
                Ui.Trigger<BoxCollider>(c.gameObject).size = new Vector3(64f, Height, 32f);
                tk2dSprite sprite = Ui.SpriteChild("Sprite", c.transform, "matrixchaser");
                sprite.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh
                {
                    vertices = new[] { new Vector3(-32f, 0f, -16f), new Vector3(32f, 0f, -16f), new Vector3(32f, 0f, 16f), new Vector3(-32f, 0f, 16f) }
                };
            }).gameObject;
        }

        /// <summary>
        /// A solid block on a kinematic body, sliding sideways or (vertical) along the level.
        /// </summary>
        static MovingObstacle MovingObstacle(string name, bool vertical)
        {
            return LevelScene.Prefab<MovingObstacle>(name, o =>
            {
                o.isVertical = vertical;
                Ui.Body(o.gameObject, true);
                o.gameObject.AddComponent<BoxCollider>().size = new Vector3(64f, 64f, Height);
                Ui.SpriteChild("Sprite", o.transform, vertical ? "movingobstacle_vertical" : "movingobstacle");
            });
        }

        /// <summary>
        /// One tile; its "type" picks a block of eight opening frames in "flipfloor/".
        /// </summary>
        static FlipFloorEntity FlipFloor()
        {
            Ui.Frames("flipfloor/", 32);
            return LevelScene.Prefab<FlipFloorEntity>("FlipFloorEntity", f =>
            {
                Ui.Trigger<BoxCollider>(f.gameObject).size = new Vector3(64f, 64f, Height);
                f.Sprite = Ui.SpriteChild("Sprite", f.transform, "flipfloor/7");
            });
        }

        /// <summary>
        /// The first tile of the belt; the treadmill sizes its trigger and copies the tile over its
        /// rows and columns.
        /// </summary>
        static Treadmill Treadmill()
        {
            return LevelScene.Prefab<Treadmill>("TreadmillEntity", t =>
            {
                Ui.Trigger<BoxCollider>(t.gameObject);
                t.originalSprite = Ui.Animated(Ui.Obj("Tile", t.transform));
                t.originalSprite.spriteId = Ui.SpriteId("treadmill");
            });
        }

        /// <summary>
        /// The shuttle's flyby is its legacy animation "animation"; in expert its sprite plays
        /// "IntroShuttleExpert".
        /// </summary>
        static IntroShuttle IntroShuttle()
        {
            return LevelScene.Prefab<IntroShuttle>("IntroShuttleEntity", s =>
            {
                s.gameObject.AddComponent<Animation>();
                Ui.Animated(Ui.Obj("Sprite", s.transform), "IntroShuttle", "IntroShuttleExpert").spriteId = Ui.SpriteId("IntroShuttle");
            });
        }

        /// <summary>
        /// The shuttle body and the two clamps that close on the vessel, with the trigger the
        /// vessel flies into. It waits at the end of a level, so it is not frozen far from view.
        /// </summary>
        static OutroShuttle OutroShuttle()
        {
            return LevelScene.Prefab<OutroShuttle>("OutroShuttleEntity", s =>
            {
                s.freezable = false;
                s.gameObject.AddComponent<Animation>();
                Ui.Trigger<BoxCollider>(s.gameObject).size = new Vector3(96f, 96f, Height);
                s.GfxShuttle = Ui.SpriteChild("Shuttle", s.transform, "outroshuttle").gameObject;
                s.GfxShuttleLeft = Ui.SpriteChild("Left", s.transform, "outroshuttle_left").gameObject;
                s.GfxShuttleLeft.transform.localPosition = new Vector3(-168f, 64f, 0f);
                s.GfxShuttleRight = Ui.SpriteChild("Right", s.transform, "outroshuttle_right").gameObject;
                s.GfxShuttleRight.transform.localPosition = new Vector3(100f, 64f, 0f);
            });
        }

        /// <summary>
        /// A puck the vessel pushes about; its "color" picks its "electropuck/" frame.
        /// </summary>
        static ElectroPuckEntity ElectroPuck()
        {
            Ui.Frames("electropuck/", 4);
            return LevelScene.Prefab<ElectroPuckEntity>("ElectroPuck", p =>
            {
                p.tag = Constants.TagElectroPuck;
                Ui.Body(p.gameObject, false);
                p.gameObject.AddComponent<SphereCollider>().radius = 16f;
                Ui.SpriteChild("Sprite", p.transform, "electropuck/0");
            });
        }
    }
}
