// Stand-in for 2D Toolkit's sprite collection: the ordered list of sprite definitions a sprite
// draws from. Only the names are kept (the art is absent); a sprite id is an index into the list.
// In Unity a collection is an asset shared by every sprite that uses it; here it is a plain engine
// object, so Instantiate shares it too.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dSpriteCollectionData : Object
{
    /// <summary>
    /// The sprites in id order. Set up by whoever builds the scene.
    /// </summary>
    public List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();

    /// <summary>
    /// The id (index) of the first sprite with this name, or -1 when there is none.
    /// </summary>
    public int GetSpriteIdByName(string spriteName)
    {
        for (int i = 0; i < spriteDefinitions.Count; i++)
        {
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == spriteName)
            {
                return i;
            }
        }
        return -1;
    }
}
