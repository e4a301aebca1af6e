/*
 * Builds a level in the Unity scene from binary resource streams. LoadAsync reads the custom
 * entity types first, then the level file's centre and layer list, and for each layer loads its
 * tilemap, creates a parallax layer object with tile sprites, reads tile collision shapes into the
 * map, spawns collision objects and finally creates the layer's entities. Per-layer files are
 * found by replacing "level.level" in the level path with the layer name and an extension, and
 * each stream is opened with a fixed number per file kind. Loops yield a frame whenever 0.3
 * seconds of real time pass, and the callback runs half a second after the last layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Runtime.CompilerServices;

public class LevelEP2Runtime : ILevelEP2
{
	/// <summary>
	/// Tile size in world units; tiles are placed at half-grid offsets so each sprite is centred in
	/// its cell.
	/// </summary>
	public const float GRIDSIZE = 64f;

	public const float HALFGRIDSIZE = 32f;

	public const float Y_ENTITIES = 32f;

	public List<TileMap> tilemaps;

	protected Vector2 tilemapCenterPosition;

	protected Vector2 layerScreenOffset;

	protected Vector2 cameraPosition;

	protected string levelPath;

	protected string sourcePath;

	protected string mapName;

	/// <summary>
	/// Custom entity types keyed by id, read before any layer so CreateEntity can resolve ids of
	/// 128 and above.
	/// </summary>
	protected Dictionary<byte, CustomEntity> customEntities;

	/// <summary>
	/// Tileset replacements keyed by layer name, consulted when tile sprites are created in
	/// addTileMapEntity.
	/// </summary>
	public static Dictionary<string, TileRemapping> Remap;

	public int LevelNum;

	/// <summary>
	/// Set to the layer count read from the level file.
	/// </summary>
	public int TopmostLayer;

	/// <summary>
	/// Highest layer index holding an abyss or water collision shape.
	/// </summary>
	public int AbyssLayer;

	/// <summary>
	/// Batch parent objects keyed by name plus depth band; replaced with a new table at the start
	/// of each layer.
	/// </summary>
	private static Dictionary<string, GameObject> BatchParents;

	static LevelEP2Runtime()
	{
		TileRemapping tileRemapping = new TileRemapping();
		tileRemapping.Name = "aztek_walls";
		tileRemapping.ReplacedName = "aztek_walls_replacement";
		TileRemapping tileRemapping2 = tileRemapping;
		Dictionary<ushort, ushort> dictionary = new Dictionary<ushort, ushort>();
		// Each entry maps a tile id on the aztek_walls layer to a sprite id in the replacement
		// tileset; for example, tile 9 is drawn as sprite 1.
		dictionary.Add(9, 1);
		dictionary.Add(25, 5);
		dictionary.Add(40, 8);
		dictionary.Add(41, 9);
		dictionary.Add(56, 12);
		dictionary.Add(10, 2);
		dictionary.Add(26, 6);
		dictionary.Add(42, 10);
		dictionary.Add(58, 14);
		dictionary.Add(74, 3);
		tileRemapping2.Map = dictionary;
		Dictionary<string, TileRemapping> dictionary2 = new Dictionary<string, TileRemapping>();
		dictionary2.Add(tileRemapping.Name, tileRemapping);
		Remap = dictionary2;
	}

	public IEnumerator LoadAsync(MonoBehaviour monoBehaviour, int pLevelNum, Action pCallback)
	{
		// For a scene name "a/b/c" the level path is "a/b/c-level.level"; sourcePath drops the
		// last two segments, giving "a", while "b/c" gives an empty string because Mathf.Max
		// clamps -1 to 0.
		levelPath = UserSettings.I.GetSceneName(pLevelNum) + "-level.level";
		if (levelPath.LastIndexOf("/") == -1)
		{
			sourcePath = string.Empty;
		}
		else
		{
			sourcePath = levelPath.Substring(0, levelPath.LastIndexOf("/"));
			sourcePath = sourcePath.Substring(0, Mathf.Max(0, sourcePath.LastIndexOf("/")));
		}
		LevelNum = pLevelNum;
		tilemaps = new List<TileMap>();
		// Custom entity types must be complete before any layer creates entities, so this
		// coroutine runs to its end first.
		yield return monoBehaviour.StartCoroutine(loadCustomEntities());
		DataInputStream s = loadLevelDataFromName(levelPath, 258);
		// Level file layout: two ints for the tilemap centre, a byte layer count, then per layer a
		// name string and a scroll-speed float.
		tilemapCenterPosition = new Vector2(s.ReadInt(), s.ReadInt());
		resetScreenPositionOffset();
		byte layerCounts = s.ReadByte();
		TopmostLayer = layerCounts;
		for (byte li = 0; li < layerCounts; li++)
		{
			string layerName = s.ReadString();
			float scrollSpeed = s.ReadFloat();
			// Layers load one after another, each finishing its tiles, collisions and entities
			// before the next name is read.
			yield return monoBehaviour.StartCoroutine(LoadLayerAsync(monoBehaviour, layerName, li, scrollSpeed));
		}
		s.Close();
		// Waits half a second of real time, one frame at a time, before reporting completion.
		float delay = Time.realtimeSinceStartup + 0.5f;
		while (delay > Time.realtimeSinceStartup)
		{
			yield return 0;
		}
		if (pCallback != null)
		{
			pCallback();
		}
	}

	protected IEnumerator LoadLayerAsync(MonoBehaviour monoBehaviour, string layerName, int layerIndex, float scrollSpeed)
	{
		// Starting a new table here means BatchAdd only finds parents made for the current layer.
		BatchParents = new Dictionary<string, GameObject>();
		TileMap map = loadTileMap(layerName);
		map.defineScrollSpeed(scrollSpeed);
		tilemaps.Add(map);
		tilemaps.Add(map);
		GameObject tiles = GameObject.Find("Tiles");
		GameObject layer = InstatiatePrefab("Assets/Prefabs/ParallaxLayer.prefab");
		layer.name = layerName;
		ParallaxLayer parallax = layer.GetComponent<ParallaxLayer>();
		parallax.layerIndex = layerIndex;
		parallax.scrollValue = scrollSpeed;
		parallax.layerWidth = map.Width;
		parallax.Render = map.render;
		parallax.SetAlpha(map.alpha);
		parallax.SetBlend(map.blend);
		parallax.MapWidth = map.Width;
		parallax.MapHeight = map.Height;
		layer.transform.parent = tiles.transform;
		// Layers are stacked 5 units apart on Y by index, and X is set to minus the map's origin
		// x.
		layer.transform.position = new Vector3(0f - map.origo.x, (float)layerIndex * 5f, 0f);
		if (parallax.Render)
		{
			addTileMapEntity(map, layer.transform, layerName, layerIndex);
		}
		// Collision shapes must be in the map before spawnTileMapCollisionEntities reads them
		// below.
		loadCollision(layerName, map, layerIndex);
		GameObject cparent = new GameObject("Collisions");
		cparent.transform.parent = layer.transform;
		cparent.transform.position = Vector3.zero;
		yield return 0;
		WallEntityCreatorBlocks.spawnTileMapCollisionEntities(this, map, layerIndex, cparent);
		// Entities in a layer whose ParallaxLayer reports isNoScrollLayer are flagged as not
		// scrolling.
		yield return monoBehaviour.StartCoroutine(LoadEntitiesAsync(monoBehaviour, layerName, layerIndex, map.Width, map.Height, layer.transform, !parallax.isNoScrollLayer));
	}

	private static void BatchAdd(GameObject go, string name, Transform parent)
	{
		// Groups sprites into bands of 640 units along Z: z = -1300 gives floor(-2.03) = -3, so
		// the key is name + "-3" and that band shares one static parent with CombineChildren.
		int num = Mathf.FloorToInt(go.transform.position.z / 640f);
		GameObject gameObject = null;
		string key = name + num;
		if (BatchParents.ContainsKey(key))
		{
			gameObject = BatchParents[key];
		}
		// When the key is absent a new parent is made under the layer and recorded for the rest of
		// the band.
		if (gameObject == null)
		{
			gameObject = new GameObject(key);
			gameObject.transform.parent = parent;
			gameObject.AddComponent<CombineChildren>();
			gameObject.isStatic = true;
			BatchParents.Add(key, gameObject);
		}
		go.transform.parent = gameObject.transform;
	}

	private IEnumerator loadCustomEntities()
	{
		customEntities = new Dictionary<byte, CustomEntity>();
		// Entity type file: a count byte, then per type its id, the id it inherits from, a
		// property count and that many key/value string pairs, with values passed through
		// convertEnumStringsToValue.
		DataInputStream s = DataStreamManager.LoadResourceStream("entity.type", 257);
		byte entityTypeCount = s.ReadByte();
		float yieldTime = Time.realtimeSinceStartup + 0.3f;
		for (byte i = 0; i < entityTypeCount; i++)
		{
			byte entityTypeId = s.ReadByte();
			byte inheritedTypeId = s.ReadByte();
			byte entityTypePropertyCount = s.ReadByte();
			Dictionary<string, string> properties = new Dictionary<string, string>();
			for (int j = 0; j < entityTypePropertyCount; j++)
			{
				string key = s.ReadString();
				string value = s.ReadString();
				properties[key] = DataStreamManager.convertEnumStringsToValue(value);
			}
			customEntities[entityTypeId] = new CustomEntity(properties, inheritedTypeId);
			// Yields a frame once 0.3 seconds of real time have passed since the last yield, so
			// long files do not stall one frame.
			if (yieldTime < Time.realtimeSinceStartup)
			{
				yieldTime = Time.realtimeSinceStartup + 0.3f;
				yield return 0;
			}
		}
		s.Close();
		// Inheritance is resolved only after all types are read, since a type may inherit from one
		// listed later in the file.
		copyFromInheritedEntities();
	}

	private void copyFromInheritedEntities()
	{
		// Visits every possible byte id in order, skipping ids that have no custom type.
		for (int i = 0; i < 256; i++)
		{
			CustomEntity customEntity = null;
			if (customEntities.ContainsKey((byte)i))
			{
				customEntity = customEntities[(byte)i];
			}
			if (customEntity != null)
			{
				copyFromInheritedEntity(customEntity, customEntity.inheritedFromId);
			}
		}
	}

	private void copyFromInheritedEntity(CustomEntity target, byte inheritedFromId)
	{
		// Ids above 127 are custom types, so their properties are copied and the chain followed
		// upward; an id of 127 or below is a built-in type and ends the chain as the base.
		// Example: 130 inherits 129, which inherits 5, so 130 copies 129's properties and gets
		// base type 5. A custom parent id absent from the table throws KeyNotFoundException.
		if (inheritedFromId > 127)
		{
			CustomEntity customEntity = customEntities[inheritedFromId];
			target.copyFromInherited(customEntity);
			copyFromInheritedEntity(target, customEntity.inheritedFromId);
		}
		else
		{
			target.setBasedOnEntityTypeId(inheritedFromId);
		}
	}

	protected void loadCollision(string layerName, TileMap map, int layerIndex)
	{
		// Collision file: a count byte, then per entry a tile index ushort and a shape count byte,
		// then per shape a type byte and its data.
		string path = "Collisions/" + layerName + ".collision";
		DataInputStream s = DataStreamManager.LoadResourceStream(path, 257);
		byte typeCount = s.ReadByte();
		for (byte i = 0; i < typeCount; i++)
		{
			ushort tileIndex = s.ReadUInt16();
			byte shapeCount = s.ReadByte();
			for (byte j = 0; j < shapeCount; j++)
			{
				byte shapeType = s.ReadByte();
				TypeCollisionInfoType type = TypeCollisionInfoType.none;
				TileCollisionInfo tileCollision = null;
				// Box shapes read a position then width and height; circle shapes read a position
				// and a radius.
				switch (shapeType)
				{
				case 1:
					type = TypeCollisionInfoType.boxWall;
					tileCollision = loadCollisionBox(type, s);
					break;
				// Abyss and water shapes raise AbyssLayer to the highest layer index seen with
				// them.
				case 6:
					type = TypeCollisionInfoType.abyss;
					tileCollision = loadCollisionBox(type, s);
					if (AbyssLayer < layerIndex)
					{
						AbyssLayer = layerIndex;
					}
					break;
				case 7:
					type = TypeCollisionInfoType.outOfWorld;
					tileCollision = loadCollisionBox(type, s);
					break;
				case 8:
					type = TypeCollisionInfoType.water;
					tileCollision = loadCollisionBox(type, s);
					if (AbyssLayer < layerIndex)
					{
						AbyssLayer = layerIndex;
					}
					break;
				case 2:
					type = TypeCollisionInfoType.circleWall;
					tileCollision = loadCollisionCircle(type, s);
					break;
				case 3:
					type = TypeCollisionInfoType.death;
					tileCollision = loadCollisionBox(type, s);
					break;
				case 4:
				{
					// Energy sources carry an extra colour byte before their box; an unrecognised
					// value logs and keeps the type none, but the box is still read.
					byte energyType = s.ReadByte();
					switch (energyType)
					{
					case 0:
						type = TypeCollisionInfoType.redEnergySource;
						break;
					case 1:
						type = TypeCollisionInfoType.greenEnergySource;
						break;
					case 2:
						type = TypeCollisionInfoType.blueEnergySource;
						break;
					default:
						UnityEngine.Debug.LogError("Collision: " + type);
						break;
					}
					tileCollision = loadCollisionBox(type, s);
					break;
				}
				default:
					UnityEngine.Debug.LogError("Illegal shape type: " + shapeType);
					break;
				}
				map.addTileCollisionInfo(tileCollision, tileIndex);
			}
		}
		s.Close();
	}

	private TileCollisionInfo loadCollisionBox(TypeCollisionInfoType type, DataInputStream stream)
	{
		Vector2 position = stream.ReadPosition();
		float width = stream.ReadFloat();
		float height = stream.ReadFloat();
		return new TileCollisionInfo(type, position, width, height);
	}

	private TileCollisionInfo loadCollisionCircle(TypeCollisionInfoType type, DataInputStream stream)
	{
		Vector2 position = stream.ReadPosition();
		float num = stream.ReadFloat();
		// The radius is passed as both width and height.
		return new TileCollisionInfo(type, position, num, num);
	}

	private IEnumerator LoadEntitiesAsync(MonoBehaviour monoBehaviour, string layerName, int layerIndex, ushort tileWidth, ushort tileHeight, Transform parent, bool isScollingLayer)
	{
		// Entities file path: "a/b/c-level.level" with layer "walls" becomes
		// "a/b/c-walls.entities".
		DataInputStream s = loadLevelDataFromName(levelPath.Replace("level.level", layerName + ".entities"), 259);
		GameObject entitiesGroup = GameObject.Find("Entities_" + layerName);
		// An existing group with this name is reused; a new one sits 1 unit above its layer's
		// tiles on Y (layerIndex * 5 + 1).
		if (entitiesGroup == null)
		{
			entitiesGroup = new GameObject("Entities_" + layerName);
			entitiesGroup.transform.parent = parent;
			entitiesGroup.transform.localPosition = new Vector3(0f, layerIndex * 5 + 1, 0f);
		}
		float yieldTime = Time.realtimeSinceStartup + 0.3f;
		ushort entityCount = s.ReadUInt16();
		for (ushort i = 0; i < entityCount; i++)
		{
			// Per entity: x as a ushort, y as an int, a type id byte, then parameters read by
			// DataStreamManager; y is negated so rows run down the negative Z axis.
			ushort x = s.ReadUInt16();
			int y = s.ReadInt();
			Vector2 worldPosition = new Vector2(x, y);
			byte entityTypeId = s.ReadByte();
			Entity entity = CreateEntity(entityTypeId, worldPosition.x, 0f - worldPosition.y, entitiesGroup.transform);
			// A parameter read failure is logged with the entity and its position, and the
			// remaining steps still run.
			try
			{
				DataStreamManager.readEntityParametersForObject(entity, s);
			}
			catch (Exception ex)
			{
				Exception exception = ex;
				Debug.LogError("Failed to read entity parameter " + entity + " y" + (0f - worldPosition.y) + " " + exception.Message + "\n\n" + exception.StackTrace);
			}
			if (entity != null)
			{
				// The layer index is stored as a parameter string before InitParametersInRuntime
				// and PostInit run.
				entity.SetParameter("layer", layerIndex.ToString());
				entity.isInScollingLayer = isScollingLayer;
				entity.InitParametersInRuntime();
				entity.PostInit();
				// A positive autochild id creates a second entity under this one, placed at
				// autochild_offsetX on X, autochild_relativelayer * 5 on Y and minus
				// autochild_offsetY on Z.
				if (entity.GetParameterInt("autochild") > 0)
				{
					Entity entity2 = CreateEntity((ushort)entity.GetParameterInt("autochild"), 0f, 0f, entity.transform);
					if (entity2 != null)
					{
						entity2.transform.localPosition = new Vector3(entity.GetParameterFloat("autochild_offsetX"), entity.GetParameterFloat("autochild_relativelayer") * 5f, 0f - entity.GetParameterFloat("autochild_offsetY"));
					}
				}
			}
			if (yieldTime < Time.realtimeSinceStartup)
			{
				yieldTime = Time.realtimeSinceStartup + 0.3f;
				yield return 0;
			}
		}
		s.Close();
	}

	private string GetEntityName(ushort id)
	{
		// Maps built-in type ids to prefab names; 12 and 13 both give CheckpointEntity, and any
		// other id gives "!Unknown " plus the id.
		switch (id)
		{
		case 1:
			return "PuckEntity";
		case 2:
			return "StandardVesselEntity";
		case 3:
			return "LaserDoorEntity";
		case 4:
			return "LaserDoorVerticalEntity";
		case 5:
			return "LifeOrbEntity";
		case 6:
			return "DoorEntity";
		case 7:
			return "BumpEntity";
		case 8:
			return "PuckSlotEntity";
		case 9:
			return "WindmillEntity";
		case 10:
			return "EndOfLevelEntity";
		case 11:
			return "WellDoneEntity";
		case 12:
			return "CheckpointEntity";
		case 13:
			return "CheckpointEntity";
		case 14:
			return "IntroShuttleEntity";
		case 15:
			return "OutroShuttleEntity";
		case 16:
			return "SpeedChangeEntity";
		case 17:
			return "MovingObstacleEntity";
		case 18:
			return "TurretEntity";
		case 19:
			return "MovingObstacleVerticalEntity";
		case 20:
			return "SuperLifeOrbEntity";
		case 21:
			return "MatrixChaserSpawnPointEntity";
		case 22:
			return "FireWallEntity";
		case 23:
			return "EndOfGameEntity";
		case 24:
			return "MainframeEntity";
		case 25:
			return "BrokenMainframeEntity";
		case 26:
			return "EndShipEntity";
		case 27:
			return "MainframeTopEntity";
		case 28:
			return "BattlePuckEntity";
		case 29:
			return "ChainsawPuckEntity";
		case 30:
			return "ChargePuckEntity";
		case 31:
			return "WindmillPuckEntity";
		case 32:
			return "LayerFaderEntity";
		case 33:
			return "MoviePlayerEntity";
		case 34:
			return "LargeBushEntity";
		case 35:
			return "SingleBushEntity";
		case 36:
			return "MusicPlayerEntity";
		case 37:
			return "MagnetVesselSlotEntity";
		case 38:
			return "ScrollingTexture";
		case 39:
			return "EnemySpawnerEntity";
		case 40:
			return "OutOfWorldEntity";
		case 41:
			return "GeneratorEntity";
		case 42:
			return "VesselBulletActivatorEntity";
		case 43:
			return "AnimatedEntity";
		case 44:
			return "VesselRespawnEntity";
		case 45:
			return "VesselTriggerEntity";
		case 46:
			return "LayerToggleEntity";
		case 47:
			return "AnimatedCameraEntity";
		case 48:
			return "VesselDespawnEntity";
		case 49:
			return "SpeedPadEntity";
		case 50:
			return "VesselBulletSpeedUpActivatorEntity";
		case 51:
			return "TheMerdinatorEntity";
		case 52:
			return "SoundEntity";
		case 53:
			return "ScreenWhiteOutEntity";
		case 54:
			return "ShooterEnemyWaveEntity";
		case 55:
			return "StarfighterBackgroundEntity";
		case 56:
			return "StarfighterShieldPickupEntity";
		case 57:
			return "StarfighterWeaponsPickupEntity";
		case 58:
			return "StarfighterVesselRespawnEntity";
		case 59:
			return "MurtyHellicasterEntity";
		case 60:
			return "ShooterBoss";
		case 61:
			return "ShooterCameraStopperEntity";
		case 62:
			return "DarknessEntity";
		case 63:
			return "DN2WindmillEntity";
		case 64:
			return "FlareEntity";
		case 65:
			return "HUDMessageEntity";
		case 66:
			return "ImpenetrableWallEntity";
		case 67:
			return "TreadmillEntity";
		case 68:
			return "LightEntity";
		case 69:
			return "LightConeEntity";
		case 70:
			return "PushButtonEntity";
		case 71:
			return "FlipFloorEntity";
		case 72:
			return "ButtonPuckEntity";
		case 73:
			return "DisableAlwaysAliveAndKeepaliveEntity";
		case 74:
			return "Cthulhu";
		case 75:
			return "Fish";
		case 76:
			return "HomingTurretEntity";
		case 77:
			return "ElectroPuck";
		case 78:
			return "ElectroPuckSlot";
		case 79:
			return "BoostShotActivator";
		default:
			return "!Unknown " + id;
		}
	}

	private Entity CreateEntity(ushort id, float x, float y, Transform parent)
	{
		// Ids of 128 and above are custom types: the prefab comes from the resolved
		// basedOnEntityTypeId, then each stored property is set with its normal and expert values.
		if (id >= 128)
		{
			CustomEntity customEntity = null;
			customEntities.TryGetValue((byte)id, out customEntity);
			if (customEntity == null)
			{
				UnityEngine.Debug.LogError(id + " is not a custom entity");
				return null;
			}
			Entity entity = CreateBaseEntity(customEntity.basedOnEntityTypeId, x, y, parent);
			if (entity == null)
			{
				return null;
			}
			for (int i = 0; i < customEntity.PropertyNames.Count; i++)
			{
				entity.SetParameter(customEntity.PropertyNames[i], customEntity.PropertyNormal[i], customEntity.PropertyExpert[i]);
			}
			return entity;
		}
		return CreateBaseEntity(id, x, y, parent);
	}

	private Entity CreateBaseEntity(ushort id, float x, float y, Transform parent)
	{
		string entityName = GetEntityName(id);
		// Prefabs are looked up by file name; when none is found the MissingEntity prefab is
		// created in its place so loading goes on.
		GameObject result = InstatiatePrefab("Assets/Prefabs/Entities/" + entityName + ".prefab");
		if (result == null)
		{
			UnityEngine.Debug.LogWarning("Missing entity " + entityName);
			result = InstatiatePrefab("Assets/Prefabs/Entities/MissingEntity.prefab");
		}
		result.transform.parent = parent;
		result.transform.localPosition = new Vector3(x, 0f, y);
		// Fish keeps identity rotation; every other entity is turned to look along negative Y, as
		// the tile sprites are.
		if (entityName == "Fish")
		{
			result.transform.rotation = Quaternion.identity;
		}
		else
		{
			result.transform.rotation = Quaternion.LookRotation(Vector3.down);
		}
		result.name = entityName;
		Entity entity = result.GetComponent<Entity>();
		if (entity != null)
		{
			// ResetParameters runs before the caller applies level or custom parameters.
			entity.ResetParameters();
			entity.isCreatedFromLevel = true;
			entity.enabled = true;
		}
		return entity;
	}

	public static string GetNameFromPath(string path)
	{
		// Reduces a path to its file name without extension:
		// "Assets/Prefabs/Entities/DoorEntity.prefab" gives "DoorEntity". The name part must
		// contain a dot, otherwise Substring gets -1 and throws.
		path = path.Replace("/", "\\");
		int num = path.LastIndexOf("\\");
		string text = (num != -1) ? path.Substring(num + 1) : path;
		return text.Substring(0, text.LastIndexOf("."));
	}

	public static GameObject Instatiate(string path)
	{
		string nameFromPath = GetNameFromPath(path);
		// Only the name reaches LevelAssets, so folders in the path do not change which asset is
		// found.
		Transform asset = LevelAssets.GetAsset(nameFromPath);
		if (asset == null)
		{
			UnityEngine.Debug.LogError("Coult not LevelAssets.GetAsset(" + path + " : " + nameFromPath + ")");
			return null;
		}
		GameObject gameObject = (UnityEngine.Object.Instantiate(asset) as Transform).gameObject;
		if (gameObject == null)
		{
			UnityEngine.Debug.LogError("Coult not LevelAssets.GetAsset(" + path + " : " + nameFromPath + ") gameObject");
			return null;
		}
		return gameObject;
	}

	/// <summary>
	/// Instansiate prefab from path
	/// </summary>
	/// <param name="path">the path to the gameobject prefab/</param>
	public GameObject InstatiatePrefab(string path)
	{
		// Returns null when no asset matches, which CreateBaseEntity checks.
		return Instatiate(path);
	}

	protected GameObject GetTilemapAsset(string name)
	{
		// Returns the stored asset itself, not a copy; addTileMapEntity clones it once per tile.
		Transform asset = LevelAssets.GetAsset(name);
		if (asset == null)
		{
			UnityEngine.Debug.LogWarning("Could not LevelAssets.GetAsset(" + name + ") perhaps not even needed...");
			return null;
		}
		GameObject gameObject = asset.gameObject;
		return gameObject;
	}

	protected virtual void addTileMapEntity(TileMap tileMap, Transform pLayer, string layerName, int layerIndex)
	{
		string text = "tileset_" + layerName;
		GameObject tilemapAsset = GetTilemapAsset(text);
		GameObject gameObject = null;
		TileRemapping value = null;
		// A remap is used only if the layer name has an entry and its replacement tileset exists;
		// otherwise value is cleared and only the normal tileset is used.
		if (Remap.TryGetValue(layerName, out value))
		{
			gameObject = GetTilemapAsset("tileset_" + value.ReplacedName);
			if (gameObject == null)
			{
				UnityEngine.Debug.LogWarning("Could not find replaceTilemap for " + text + " " + value.ReplacedName);
				value = null;
			}
		}
		if (tilemapAsset != null)
		{
			// Walks rows, then columns; a tile value of 65535 gets no sprite.
			for (ushort num = 0; num < tileMap.Height; num = (ushort)(num + 1))
			{
				for (ushort num2 = 0; num2 < tileMap.Width; num2 = (ushort)(num2 + 1))
				{
					ushort tile = tileMap.GetTile(num2, num);
					if (tile == 65535)
					{
						continue;
					}
					GameObject gameObject2 = null;
					if (value != null)
					{
						// Mapped tiles are cloned from the replacement tileset with the mapped
						// sprite id; unmapped ones (-1) come from the normal tileset and keep
						// their id.
						int num3 = value.GetTile(tile);
						if (num3 != -1)
						{
							gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
							tile = (ushort)num3;
						}
					}
					if (gameObject2 == null)
					{
						gameObject2 = (UnityEngine.Object.Instantiate(tilemapAsset) as GameObject);
					}
					gameObject2.name = "t";
					gameObject2.transform.rotation = Quaternion.LookRotation(Vector3.down);
					gameObject2.transform.parent = pLayer.transform;
					// Tile centres sit on a 64-unit grid: column 3, row 2 gives x = 3*64+32 = 224
					// and z = -2*64-32 = -160.
					gameObject2.transform.localPosition = new Vector3((float)num2 * GRIDSIZE + HALFGRIDSIZE, pLayer.position.y, (float)(-num) * GRIDSIZE - HALFGRIDSIZE);
					tk2dSprite component = gameObject2.GetComponent<tk2dSprite>();
					component.spriteId = tile;
					BatchAdd(gameObject2, layerName + "_batch", pLayer);
				}
			}
		}
	}

	protected TileMap loadTileMap(string layerName)
	{
		// Tilemap file: width and height ushorts, then width*height tile ushorts row by row (a
		// 10x4 map has 40), then two optional ushorts for render and blend.
		string path = levelPath.Replace("level.level", layerName + ".tilemap");
		DataInputStream dataInputStream = loadLevelDataFromName(path, 256);
		ushort width = dataInputStream.ReadUInt16();
		ushort height = dataInputStream.ReadUInt16();
		TileMap result = new TileMap(width, height);
		for (ushort num = 0; num < height; num = (ushort)(num + 1))
		{
			for (ushort num2 = 0; num2 < width; num2 = (ushort)(num2 + 1))
			{
				ushort tile = dataInputStream.ReadUInt16();
				result.setTileAt(num2, num, tile);
			}
		}
		bool render;
		bool blend;
		// Files that end before the trailing flags get both render and blend set.
		if (dataInputStream.HasReachedEnd)
		{
			render = true;
			blend = true;
		}
		else
		{
			render = (dataInputStream.ReadUInt16() != 0);
			blend = (dataInputStream.ReadUInt16() != 0);
		}
		result.render = render;
		result.blend = blend;
		dataInputStream.Close();
		return result;
	}

	private DataInputStream loadLevelDataFromName(string path, ushort version)
	{
		return DataStreamManager.LoadResourceStream(path, version);
	}

	private void resetScreenPositionOffset()
	{
		// The offset is minus the camera position plus (160, 240); with a zero camera position it
		// is (160, 240).
		layerScreenOffset.x = 0f - cameraPosition.x + 160f;
		layerScreenOffset.y = 0f - cameraPosition.y + 240f;
	}
}
