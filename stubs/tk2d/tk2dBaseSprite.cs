// Stand-in for 2D Toolkit's sprite base class and its plain sprite: a component that keeps a sprite
// id and a colour and looks sprite names up in its collection. Nothing is drawn; the colour stays
// on the sprite (tk2d colours vertices, not the material). The object gets a MeshRenderer, as with
// tk2d, since callers switch sprites off through renderer.enabled. The base class is not abstract
// here, so that OverrideMaterial's [RequireComponent(typeof(tk2dBaseSprite))] can add one.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    /// <summary>
    /// The collection the sprite draws from; set by whoever builds the scene.
    /// </summary>
    public tk2dSpriteCollectionData collection;

    /// <summary>
    /// Index into the collection; -1 (or any id outside it) shows no sprite.
    /// </summary>
    public int spriteId;

    public Color color = Color.white;

    /// <summary>
    /// The id of the named sprite in this sprite's collection, or -1 when it has none.
    /// </summary>
    public int GetSpriteIdByName(string name)
    {
        return collection == null ? -1 : collection.GetSpriteIdByName(name);
    }

    /// <summary>
    /// The definition of the sprite shown, or null when the id is not in the collection.
    /// </summary>
    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        if (collection == null || spriteId < 0 || spriteId >= collection.spriteDefinitions.Count)
        {
            return null;
        }
        return collection.spriteDefinitions[spriteId];
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}
