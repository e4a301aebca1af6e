/*
 * Holds a Width-by-Height grid of ushort tile indices, where Empty (65535) marks a cell with no
 * tile, and a list of collision shapes per tile index that every cell holding that index shares.
 * The constructor fills every cell with Empty and sets origo from the grid size.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Collision shape attached to a tile index: its kind, position, width and height.
/// </summary>
public class TileCollisionInfo {
    public TypeCollisionInfoType type;
    public UnityEngine.Vector2 pos;
    public float width;
    public float height;

    public TileCollisionInfo(TypeCollisionInfoType pType, UnityEngine.Vector2 pPos, float pWidth, float pHeight) {
        type = pType;
        pos = pPos;
        width = pWidth;
        height = pHeight;
    }
}

public class TileMap {
    public float tileWidth = 64;
    public float tileHeight = 64;

    public float ScrollSpeed;
    public ushort Width;
    public ushort Height;
    public bool render = false;
    public bool blend;
    public UnityEngine.Vector2 origo;

    private ushort[, ] map;
    public float alpha = 1.0f;

    public const ushort Empty = 65535;

    private Dictionary<ushort, List<TileCollisionInfo>> tileCollisionInfoPerTile;

    public TileMap(ushort pWidth, ushort pHeight) {
        Width = pWidth;
        Height = pHeight;

        // The literal 64 is used instead of tileWidth and tileHeight, so origo ignores those
        // fields; for example, a 10 by 20 map gives origo (320, 1280).
        origo.x = Width * 64 / 2;
        origo.y = Height * 64;

        map = new UInt16[Width, Height];

        for (UInt16 i = 0; i < Width; i++) {
            for (UInt16 j = 0; j < Height; j++) {
                setTileAt(i, j, Empty);

            }
        }

        // This overrides the 1.0 from the field initializer.
        alpha = -1.0f;

        tileCollisionInfoPerTile = new Dictionary<ushort, List<TileCollisionInfo>>();
    }

    public UInt16 GetTile(UInt16 x, UInt16 y) {
        // There is no bounds check, so x at or above Width, or y at or above Height, throws
        // IndexOutOfRangeException.
        return map[x, y];
    }

    public void defineScrollSpeed(float scrollSpeed) {
        ScrollSpeed = scrollSpeed;
    }

    public void setTileAt(ushort x, ushort y, ushort tileIndex) {
        map[x, y] = tileIndex;
    }

    public void addTileCollisionInfo(TileCollisionInfo collisionInfo, ushort tileIndex) {
        if (!tileCollisionInfoPerTile.ContainsKey(tileIndex)) {
            tileCollisionInfoPerTile[tileIndex] = new List<TileCollisionInfo>();
        }
        tileCollisionInfoPerTile[tileIndex].Add(collisionInfo);
    }

    /// <summary>
    /// It returns null, not an empty list, for an index with no shapes; the returned list is the
    /// stored one, so changing it changes the map.
    /// </summary>
    public List<TileCollisionInfo> collisionInfoForTile(ushort tileIndex) {
        if (!tileCollisionInfoPerTile.ContainsKey(tileIndex)) {
            return null;
        }
        return tileCollisionInfoPerTile[tileIndex];
    }

}
