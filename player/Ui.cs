using System;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Builds the objects scenes are made of, as a scene file would hold them: texts, buttons,
    /// flippers and cameras. Art is absent: sprites are named blanks.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// The one sprite collection every sprite draws from; a name asked for is added to it.
        /// </summary>
        public static readonly tk2dSpriteCollectionData Sprites = new tk2dSpriteCollectionData { name = "Sprites" };

        public static int SpriteId(string name)
        {
            int id = Sprites.GetSpriteIdByName(name);
            if (id >= 0) return id;
            Sprites.spriteDefinitions.Add(new tk2dSpriteDefinition { name = name });
            return Sprites.spriteDefinitions.Count - 1;
        }

        public static GameObject Obj(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.parent = parent;
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        public static GameObject Obj(string name, Transform parent, Vector3 position)
        {
            return Obj(name, parent, position.x, position.y, position.z);
        }

        /// <summary>
        /// A prefab: an asset outside the scene that the game instantiates.
        /// </summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            bool was = Engine.AssetMode;
            Engine.AssetMode = true;
            try
            {
                GameObject go = new GameObject(name);
                build(go);
                return go;
            }
            finally
            {
                Engine.AssetMode = was;
            }
        }

        public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
        {
            T c = go.AddComponent<T>();
            if (setup != null) setup(c);
            return c;
        }

        public static T Sprite<T>(GameObject go, string sprite) where T : tk2dBaseSprite
        {
            T s = go.AddComponent<T>();
            s.collection = Sprites;
            s.spriteId = sprite == null ? -1 : SpriteId(sprite);
            return s;
        }

        /// <summary>
        /// An animated sprite that can play each named clip; a clip has one blank frame named after it.
        /// </summary>
        public static tk2dAnimatedSprite Animated(GameObject go, params string[] clips)
        {
            tk2dAnimatedSprite s = Sprite<tk2dAnimatedSprite>(go, null);
            s.anim = Clips(clips);
            return s;
        }

        /// <summary>
        /// A child holding a sprite.
        /// </summary>
        public static tk2dSprite SpriteChild(string name, Transform parent, string sprite, float x = 0f, float y = 0f, float z = 0f)
        {
            return Sprite<tk2dSprite>(Obj(name, parent, x, y, z), sprite);
        }

        /// <summary>
        /// Names the sprites name + 0 to name + (count - 1) in the collection.
        /// </summary>
        public static void Frames(string name, int count)
        {
            for (int i = 0; i < count; i++) SpriteId(name + i);
        }

        public static T Trigger<T>(GameObject go) where T : Collider
        {
            T c = go.AddComponent<T>();
            c.isTrigger = true;
            return c;
        }

        /// <summary>
        /// A body moving in the level's plane: no gravity, no turning, no height change.
        /// </summary>
        public static Rigidbody Body(GameObject go, bool kinematic)
        {
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.isKinematic = kinematic;
            body.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
            return body;
        }

        public static LightEntity Light(Transform parent)
        {
            GameObject go = Obj("Light", parent);
            Sprite<tk2dSprite>(go, "Light");
            return go.AddComponent<LightEntity>();
        }

        public static tk2dSpriteAnimation Clips(params string[] names)
        {
            tk2dSpriteAnimation library = new tk2dSpriteAnimation();
            library.clips = new tk2dSpriteAnimationClip[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                library.clips[i] = new tk2dSpriteAnimationClip
                {
                    name = names[i],
                    fps = 30f,
                    wrapMode = tk2dSpriteAnimationClip.WrapMode.Once,
                    frames = new[] { new tk2dSpriteAnimationFrame { spriteId = SpriteId(names[i]) } }
                };
            }
            return library;
        }

        /// <summary>
        /// A text mesh with a SimpleText; the text starts as given (a scene's own text).
        /// </summary>
        public static SimpleText Text(string name, Transform parent, float x, float y, string text = "")
        {
            GameObject go = Obj(name, parent, x, y);
            go.AddComponent<tk2dTextMesh>().text = text;
            return go.AddComponent<SimpleText>();
        }

        /// <summary>
        /// A button: a sprite with a collider and a SimpleButton, its label a child text.
        /// </summary>
        public static GameObject Button(string name, Transform parent, float x, float y, string text = "", float width = 240f)
        {
            GameObject go = Obj(name, parent, x, y);
            Sprite<tk2dSprite>(go, "button_up");
            SpriteId("button_down");
            go.AddComponent<BoxCollider>().size = new Vector3(width, 40f, 1f);
            go.AddComponent<SimpleButton>();
            Text("Text", go.transform, 0f, 0f, text);
            return go;
        }

        /// <summary>
        /// A two-arrow flipper whose arrows are named name + "Left" and name + "Right".
        /// </summary>
        public static GameObject Flipper(string name, Transform parent, float x, float y)
        {
            GameObject go = Obj(name, parent, x, y);
            FlipperButton f = go.AddComponent<FlipperButton>();
            FlipperParts(name, go, out f.Title, out f.Value, out f.ButtonLeft, out f.ButtonRight, out f.Overlay);
            return go;
        }

        /// <summary>
        /// A flipper over a list of values (level 1, level 2, ...), laid out as Flipper.
        /// </summary>
        public static FlipperButtonMultipleValues ValueFlipper(string name, Transform parent, float x, float y)
        {
            GameObject go = Obj(name, parent, x, y);
            FlipperButtonMultipleValues f = go.AddComponent<FlipperButtonMultipleValues>();
            FlipperParts(name, go, out f.Title, out f.Value, out f.ButtonLeft, out f.ButtonRight, out f.Overlay);
            return f;
        }

        static void FlipperParts(string name, GameObject go, out GameObject title, out GameObject value, out GameObject left, out GameObject right, out GameObject overlay)
        {
            title = Text("Title", go.transform, 0f, 15f).gameObject;
            value = Text("Value", go.transform, 0f, -15f).gameObject;
            left = Button(name + "Left", go.transform, -120f, -15f, "", 40f);
            right = Button(name + "Right", go.transform, 120f, -15f, "", 40f);
            overlay = Obj("Overlay", go.transform);
            Sprite<tk2dSprite>(overlay, "flipper_overlay");
        }

        /// <summary>
        /// A plain text mesh, for scripts that set a tk2dTextMesh themselves.
        /// </summary>
        public static tk2dTextMesh Label(string name, Transform parent, float x, float y)
        {
            return Obj(name, parent, x, y).AddComponent<tk2dTextMesh>();
        }

        /// <summary>
        /// An orthographic camera looking along +z over a 320 by 480 screen.
        /// </summary>
        public static Camera Camera(string name, Transform parent, bool main)
        {
            GameObject go = Obj(name, parent, 0f, 0f, -100f);
            if (main) go.tag = "MainCamera";
            Camera cam = go.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 240f;
            cam.nearClipPlane = 0f;
            cam.farClipPlane = 2000f;
            return cam;
        }
    }
}
