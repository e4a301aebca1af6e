/*
 * Preloads the same pooled vessel and bullet assets, in the same counts as
 * StarfighterVesselRespawnEntity registers in the editor, before deferring to the base preload
 * list.
 */
using System;
using System.Collections.Generic;
using EVDAFEN;

public class StarfighterVesselRespawnEntityData : EntityData
{
	public override Dictionary<string, Type> GetAssetsToPreload(Dictionary<string, string> pParams)
	{
		ObjectPool.AddAsset<StarfighterVesselEntity>("Assets/Prefabs/Entities/StarfighterVesselEntity.prefab", 1);
		ObjectPool.AddAsset<StarfighterBulletEntity>("Assets/Prefabs/Entities/StarfighterBulletEntity.prefab", 14);
		return base.GetAssetsToPreload(pParams);
	}
}
