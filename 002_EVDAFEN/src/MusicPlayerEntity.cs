/*
 * Waits for a flag condition built from its runtime parameters, then plays the music named by
 * musicName or, if that name is missing, calls StopMusic(1.5f). When assets are gathered for
 * preloading, its data class registers that clip with the world.
 */
using System.Collections.Generic;

public class MusicPlayerEntity : Entity
{
	FlagCondition activateEvent;
	
	public override void InitParametersInRuntime ()
	{
		base.InitParametersInRuntime ();
	}
	
	void Start()
	{
		activateEvent = new FlagCondition (GetParameterInt ("activateEventFlag"), GetParameterInt ("activateEventCount"));
		activateEvent.Callback += OnActivated;
	}
	
	void OnActivated()
	{
		if (GetParameterString ("musicName") == null) 
		{
			EVDAFEN.Audio.StopMusic(1.5f);
		} 
		else 
		{
			World.PlayMusic(GetParameterString ("musicName"), -1);
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Skips teardown when Start never created the condition; the callback is unhooked before
		// the condition is disposed.
		if (activateEvent != null)
		{
			activateEvent.Callback -= OnActivated;
			activateEvent.Dispose();
			activateEvent = null;
		}
	}
}
public class MusicPlayerEntityData : EntityData
{
	public override Dictionary<string, System.Type> GetAssetsToPreload (Dictionary<string, string> pParams)
	{
		Dictionary<string, System.Type> assets = base.GetAssetsToPreload(pParams);
		
		World world = World.GetWorldInstance();
		// Without a world instance, the clip is not registered.
		if (world != null)
		{
			if (pParams.ContainsKey("musicName"))
			{
				world.AddMusicClip(pParams["musicName"]);
			}
		}
		return assets;
	}
}
