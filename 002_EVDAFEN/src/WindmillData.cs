/*
 * Preload list for windmill entities: the base EntityData assets plus the rod and bullet prefabs
 * that Windmill.CreateArms loads by the same paths; Add throws if the base list already contains
 * either path.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindmillData : EntityData{

	public override Dictionary<string, System.Type> GetAssetsToPreload(Dictionary<string,string> pParams){
		
		Dictionary<string, System.Type> listOfAssets = base.GetAssetsToPreload(pParams);
		listOfAssets.Add("Assets/Prefabs/Entities/WindmillRod.prefab",typeof(GameObject));
		listOfAssets.Add("Assets/Prefabs/Entities/WindmillBullet.prefab",typeof(GameObject));
        
		return listOfAssets;

	}

}
