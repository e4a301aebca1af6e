/*
 * Walks every cell of a tile layer and, for each shape of a non-empty tile other than none, makes
 * a GameObject with a sphere or box collider and a behaviour chosen by the shape's type. Spawn
 * places each object in the layer's frame, then moves it under pParent. Abyss and water shapes
 * become triggers tagged as abyss that carry the layer's height; energy sources become triggers
 * that carry their colour.
 */
using UnityEngine;

/// <summary>
/// Turns a layer's tile collision shapes into colliders, one per shape per tile. A shape's
/// position is its top-left corner (a circle's centre) within the tile, in pixels with y pointing
/// down; a circle's width is its diameter. Walls and death shapes are solid, the rest triggers.
/// </summary>
public static class WallEntityCreatorBlocks
{
	public static void spawnTileMapCollisionEntities(ILevelEP2 pLevel, TileMap pMap, int pLayerIndex, GameObject pParent)
	{
		// pParent's own parent is used as the layer, the frame the tile positions are laid out in.
		Transform layer = pParent.transform.parent;
		for (ushort row = 0; row < pMap.Height; row++)
		{
			for (ushort column = 0; column < pMap.Width; column++)
			{
				ushort tile = pMap.GetTile(column, row);
				if (tile == TileMap.Empty)
				{
					continue;
				}
				var shapes = pMap.collisionInfoForTile(tile);
				if (shapes == null)
				{
					continue;
				}
				foreach (TileCollisionInfo shape in shapes)
				{
					if (shape != null && shape.type != TypeCollisionInfoType.none)
					{
						Spawn(shape, column, row, layer, pParent.transform);
					}
				}
			}
		}
	}

	private static void Spawn(TileCollisionInfo pShape, int pColumn, int pRow, Transform pLayer, Transform pParent)
	{
		GameObject go = new GameObject(pShape.type.ToString());
		bool circle = pShape.type == TypeCollisionInfoType.circleWall;
		// Box shapes are given by their top-left corner, so half the size is added to reach the
		// centre the collider sits on; circles are already centred. For example, column 2, pos.x 4
		// and width 8 give 2 × GRIDSIZE + 8.
		float x = pColumn * LevelEP2Runtime.GRIDSIZE + pShape.pos.x + (circle ? 0f : pShape.width / 2f);
		float z = pRow * LevelEP2Runtime.GRIDSIZE + pShape.pos.y + (circle ? 0f : pShape.height / 2f);
		go.transform.parent = pLayer;
		// Rows count down the map, so z is negated to make them run down the level.
		go.transform.localPosition = new Vector3(x, pLayer.position.y, -z);
		// Changing the parent keeps the world position that was just set in the layer's frame.
		go.transform.parent = pParent;
		if (circle)
		{
			SphereCollider sphere = go.AddComponent<SphereCollider>();
			sphere.radius = pShape.width / 2f;
		}
		else
		{
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(pShape.width, Constants.ColliderHeight, pShape.height);
		}
		switch (pShape.type)
		{
			case TypeCollisionInfoType.death:
				go.AddComponent<DeathCollision>();
				break;
			case TypeCollisionInfoType.outOfWorld:
				go.layer = Constants.LayerSideWalls;
				break;
			case TypeCollisionInfoType.abyss:
				MakeAbyss(go, go.AddComponent<AbyssCollision>(), pLayer);
				break;
			case TypeCollisionInfoType.water:
				// WaterCollision is passed where an AbyssCollision is expected, so water gets the
				// same trigger, tag and layer height as an abyss.
				MakeAbyss(go, go.AddComponent<WaterCollision>(), pLayer);
				break;
			case TypeCollisionInfoType.redEnergySource:
				AddEnergySource(go, EnergySourceCollision.RED);
				break;
			case TypeCollisionInfoType.greenEnergySource:
				AddEnergySource(go, EnergySourceCollision.GREEN);
				break;
			case TypeCollisionInfoType.blueEnergySource:
				AddEnergySource(go, EnergySourceCollision.BLUE);
				break;
		}
	}

	private static void MakeAbyss(GameObject pObject, AbyssCollision pAbyss, Transform pLayer)
	{
		pObject.tag = Constants.TagAbyss;
		// The collider here is the box or sphere that Spawn added before making this call.
		pObject.collider.isTrigger = true;
		pAbyss.LayerHeight = pLayer.position.y;
	}

	private static void AddEnergySource(GameObject pObject, int pColor)
	{
		pObject.collider.isTrigger = true;
		pObject.AddComponent<EnergySourceCollision>().color = pColor;
	}
}
