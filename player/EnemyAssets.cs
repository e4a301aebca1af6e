using System;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The level prefabs for enemies and bosses, by the names the level loader and the pools ask for.
    /// Placed entities face down (see LevelScene.Assets): local y points up the level, local z is
    /// collider height. Parts that the game lays out in the level plane itself (Murty's ring, the
    /// fish) sit in an unturned frame.
    /// </summary>
    public static class EnemyAssets
    {
        const float Height = Constants.ColliderHeight;

        /// <summary>
        /// Adds the prefabs the loader instantiates by name (see LevelScene.Assets).
        /// </summary>
        public static void Add(Action<Component> add)
        {
            add(Cthulhu());
            add(Murty());
            add(Fish());
            add(HomingTurret());
            add(Generator());
            add(Windmill<Windmill>("WindmillEntity"));
            add(Windmill<DN2WindmillEntity>("DN2WindmillEntity"));
            add(LevelScene.Prefab<WindmillRod>("WindmillRod", r =>
            {
                r.Gfx = Ui.Obj("Gfx", r.transform);
                Shadowed(r.Gfx, "windmill_rod");
            }));
            add(LevelScene.Prefab<WindmillBullet>("WindmillBullet", b => Shadowed(b.gameObject, "windmill_bullet")));
            add(TheMerdinator());
            add(LevelScene.Prefab<AnimatedEntity>("AnimatedEntity", a => Ui.Sprite<tk2dSprite>(Ui.Obj("Sprite", a.transform), null)));
        }

        /// <summary>
        /// Adds the prefabs the ObjectPool hands out, with how many to make.
        /// </summary>
        public static void AddToPool(Action<Entity, int> add)
        {
            add(LevelScene.Prefab<SpinnerEnemyEntity>("SpinnerEnemyEntity", e => ShooterEnemy(e, "Entity_enemy_shooter_two/", 32)), 5);
            add(LevelScene.Prefab<TurnerEnemyEntity>("TurnerEnemyEntity", e =>
            {
                ShooterEnemy(e, "Entity_enemy_shooter_one/", 16);
                Ui.Frames("Entity_enemy_shooter_one_red/", 16);
            }), 5);
        }

        /// <summary>
        /// The head with its eyes and the first arm of three bars; Cthulhu makes the other arms and
        /// bars from it. A bar reaches 100 along its local y to its joint.
        /// </summary>
        static Cthulhu Cthulhu()
        {
            Ui.Frames("cthulhu-arms/", 7);
            Ui.Frames("cthulhu-lights/", 12);
            Ui.SpriteId("cthulhu-head/1");
            return LevelScene.Prefab<Cthulhu>("Cthulhu", c =>
            {
                c.gameObject.AddComponent<SphereCollider>().radius = 64f;
                c.Head = Ui.SpriteChild("Head", c.transform, "cthulhu-head/0");
                c.LeftEye = Ui.SpriteChild("LeftEye", c.transform, "cthulhu-eye", -24f, 16f);
                c.RightEye = Ui.SpriteChild("RightEye", c.transform, "cthulhu-eye", 24f, 16f);
                c.LeftEye.color = c.RightEye.color = new Color(1f, 1f, 1f, 0f);
                GameObject arm = Ui.Obj("Arm", c.transform);
                c.arm1 = arm.AddComponent<CthulhuArm>();
                GameObject bar = Ui.Obj("Bar0", arm.transform);
                CthulhuBar cthulhuBar = bar.AddComponent<CthulhuBar>();
                BoxCollider barCollider = Ui.Trigger<BoxCollider>(bar);
                barCollider.center = new Vector3(0f, 50f, 0f);
                barCollider.size = new Vector3(24f, 80f, Height);
                Ui.SpriteChild("Bar", bar.transform, "cthulhu-arms/1", 0f, 50f);
                GameObject joint = Ui.Obj("Joint", bar.transform, 0f, 100f, 0f);
                cthulhuBar.Joint = Ui.Sprite<tk2dSprite>(joint, "cthulhu-lights/8");
                Ui.Trigger<SphereCollider>(joint).radius = 20f;
                joint.AddComponent<CthulhuJoint>().light = Ui.Light(joint.transform);
                c.arm1.Bars = new CthulhuBar[] { cthulhuBar, null, null };
            });
        }

        /// <summary>
        /// The body on a rigidbody, and a ring laid in the level plane that carries the arms: each
        /// arm's hand moves out along the arm's local -x, its blade folds out along the hand's local z.
        /// </summary>
        static MurtyHellicasterEntity Murty()
        {
            foreach (string name in new[] { "murty_2", "murty_3", "murty_broken", "murty_ring1" }) Ui.SpriteId(name);
            return LevelScene.Prefab<MurtyHellicasterEntity>("MurtyHellicasterEntity", m =>
            {
                Ui.Body(m.gameObject, false).mass = 10f;
                m.gameObject.AddComponent<SphereCollider>().radius = 40f;
                m.body = Ui.SpriteChild("Body", m.transform, "murty_1");
                m.eye = Ui.SpriteChild("Eye", m.transform, "murty_eye");
                m.spikesAroundBody = Ui.SpriteChild("Spikes", m.transform, "murty_spikes");
                m.warningLights = Ui.SpriteChild("WarningLights", m.transform, "murty_warninglights");
                m.ring = Ui.Obj("Ring", m.transform);
                m.ring.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
                Ui.Sprite<tk2dSprite>(m.ring, "murty_ring0");
                m.rightArmAttachment = ArmAttachment("RightArmAttachment", m.ring.transform, 40f);
                m.rightArm = Arm("RightArm", m.rightArmAttachment.transform, 180f);
                m.leftArmAttachment = ArmAttachment("LeftArmAttachment", m.ring.transform, -40f);
                m.leftArm = Arm("LeftArm", m.leftArmAttachment.transform, 0f);
            });
        }

        static MurtyArmAttachment ArmAttachment(string name, Transform ring, float x)
        {
            GameObject go = Ui.Obj(name, ring, x, 0f, 0f);
            go.AddComponent<SphereCollider>().radius = 12f;
            Ui.Sprite<tk2dSprite>(go, "murty_armattachment");
            return go.AddComponent<MurtyArmAttachment>();
        }

        static MurtyArm Arm(string name, Transform attachment, float turn)
        {
            GameObject go = Ui.Obj(name, attachment);
            go.transform.localRotation = Quaternion.Euler(0f, turn, 0f);
            BoxCollider armCollider = Ui.Trigger<BoxCollider>(go);
            armCollider.center = new Vector3(-30f, 0f, 0f);
            armCollider.size = new Vector3(60f, Height, 10f);
            MurtyArm arm = go.AddComponent<MurtyArm>();
            arm.innerBody = Ui.SpriteChild("InnerBody", go.transform, "murty_innerbody");
            GameObject hand = Ui.Obj("Hand", go.transform);
            Ui.Trigger<SphereCollider>(hand).radius = 14f;
            arm.Hand = hand.AddComponent<MurtyHand>();
            arm.Hand.outerBody = Ui.SpriteChild("OuterBody", hand.transform, "murty_outerbody");
            GameObject blade = Ui.Obj("Blade", hand.transform);
            BoxCollider bladeCollider = Ui.Trigger<BoxCollider>(blade);
            bladeCollider.center = new Vector3(0f, 0f, 24f);
            bladeCollider.size = new Vector3(8f, Height, 48f);
            Ui.Sprite<tk2dSprite>(blade, "murty_blade");
            arm.Hand.blade = blade.AddComponent<MurtyBlade>();
            GameObject spike = Ui.Obj("Spike", hand.transform);
            Ui.Trigger<SphereCollider>(spike).radius = 18f;
            Ui.Sprite<tk2dSprite>(spike, "murty_spike");
            arm.Hand.spike = spike.AddComponent<MurtySpike>();
            return arm;
        }

        /// <summary>
        /// The loader leaves the fish unturned. The head and the four parts that follow it each have
        /// a body: the head is pushed by its velocity, the parts are placed by the fish.
        /// </summary>
        static Fish Fish()
        {
            Ui.SpriteId("fish-head/1");
            Ui.Frames("fish-bone/", 8);
            Ui.Frames("fish-parts/", 20);
            return LevelScene.Prefab<Fish>("Fish", f =>
            {
                Ui.Body(f.gameObject, false);
                f.gameObject.AddComponent<SphereCollider>().radius = 28f;
                f.Head = Ui.SpriteChild("Head", f.transform, "fish-head/0");
                f.attackSound = new AudioClip[0];
                f.dieSound = new AudioClip[0];
                f.injuredSound = new AudioClip[0];
                f.part = new FishPart[4];
                for (int i = 0; i < 4; i++)
                {
                    GameObject go = Ui.Obj("FishPart" + i, f.transform, 0f, 0f, -75f * (i + 1));
                    Ui.Body(go, true);
                    go.AddComponent<SphereCollider>().radius = 24f;
                    FishPart part = go.AddComponent<FishPart>();
                    part.Bone = Ui.SpriteChild("Bone", go.transform, "fish-bone/" + i);
                    part.Cap = Ui.SpriteChild("Cap", go.transform, "fish-parts/0");
                    f.part[i] = part;
                }
            });
        }

        /// <summary>
        /// The base, the tower that grows out of it and the charge glow; the bullet is a prefab of
        /// its own that the turret instantiates.
        /// </summary>
        static HomingTurret HomingTurret()
        {
            Ui.Frames("homingturret/", 12);
            Ui.Frames("homingturret_tower/", 7);
            HomingTurretBullet bullet = LevelScene.Prefab<HomingTurretBullet>("HomingTurretBullet", b =>
            {
                Ui.Body(b.gameObject, false);
                CapsuleCollider c = b.gameObject.AddComponent<CapsuleCollider>();
                c.radius = 8f;
                c.height = 16f;
                b.Fire = Ui.SpriteChild("Fire", b.transform, "homingturretbullet_fire");
                b.Overlay = Ui.SpriteChild("Overlay", b.transform, "homingturretbullet_overlay");
                b.Overlay2 = Ui.SpriteChild("Overlay2", b.transform, "homingturretbullet_overlay2");
            });
            return LevelScene.Prefab<HomingTurret>("HomingTurretEntity", t =>
            {
                t.gameObject.AddComponent<SphereCollider>().radius = 24f;
                t.Base = Ui.Sprite<tk2dSprite>(t.gameObject, "homingturret/0");
                t.Turret = Ui.SpriteChild("Tower", t.transform, "homingturret_tower/0");
                t.Fire = Ui.SpriteChild("Fire", t.transform, "homingturret_fire");
                t.BulletPrefab = bullet;
            });
        }

        /// <summary>
        /// Frames 0 to 3 of each colour's sprite show the damage taken.
        /// </summary>
        static Generator Generator()
        {
            foreach (string colour in new[] { "red", "blue", "green" })
            {
                Ui.Frames("entity_generator_" + colour + "/", 4);
                Ui.Frames("entity_generator_desert_" + colour + "/", 4);
            }
            return LevelScene.Prefab<Generator>("GeneratorEntity", g =>
            {
                g.gameObject.AddComponent<BoxCollider>().size = new Vector3(64f, 64f, Height);
                g.Gfx = Ui.SpriteChild("Gfx", g.transform, "entity_generator_red/0");
                g.PulseSprite = Ui.SpriteChild("Pulse", g.transform, "entity_generator_pulse");
                g.lightEntity = Ui.Light(g.transform);
            });
        }

        /// <summary>
        /// A sprite whose name holds "windmill", with the silhouette ("windmill_shadow") DN2 swaps in.
        /// </summary>
        static tk2dSprite Shadowed(GameObject go, string sprite)
        {
            Ui.SpriteId(sprite.Replace("windmill", "windmill_shadow"));
            return Ui.Sprite<tk2dSprite>(go, sprite);
        }

        /// <summary>
        /// The hub and the arms the rods are put on; the trigger around the reach of the rods is
        /// sized when the windmill makes its arms.
        /// </summary>
        static T Windmill<T>(string name) where T : Windmill
        {
            return LevelScene.Prefab<T>(name, w =>
            {
                CapsuleCollider reach = Ui.Trigger<CapsuleCollider>(w.gameObject);
                reach.direction = 2;
                Shadowed(Ui.Obj("Hub", w.transform), "windmill_hub");
                w.Arms = Ui.Obj("Arms", w.transform);
            });
        }

        static TheMerdinatorEntity TheMerdinator()
        {
            foreach (string name in new[] { "themerdinator/0", "themerdinator_desert/0", "themerdinator_desert/1" }) Ui.SpriteId(name);
            return LevelScene.Prefab<TheMerdinatorEntity>("TheMerdinatorEntity", m =>
            {
                m.Base = Ui.SpriteChild("Base", m.transform, "themerdinator/1");
                m.AnimatedGfx = Ui.SpriteChild("AnimatedGfx", m.transform, "themerdinator/0");
            });
        }

        /// <summary>
        /// A Starfighter-mode enemy: a trigger on a kinematic body, and a sprite with its frames.
        /// </summary>
        static void ShooterEnemy(ShooterEnemyEntity e, string frames, int count)
        {
            Ui.Frames(frames, count);
            Ui.Body(e.gameObject, true);
            Ui.Trigger<SphereCollider>(e.gameObject).radius = 16f;
            Ui.SpriteChild("Sprite", e.transform, frames + "0");
        }
    }
}
