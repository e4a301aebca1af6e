/*
 * Registers itself as the world's darkness just before the game starts, turns on camera darkness,
 * and exposes the player-light scale parameters.
 */
using UnityEngine;

public class DarknessEntity : Entity 
{
	void Start () 
	{
		World.GamePreStart += GamePreStart;
	}

    private void GamePreStart()
    {
        // Unsubscribing first makes the handler run only once.
        World.GamePreStart -= GamePreStart;
		World.Darkness = this;
        World.cameraFollow.EnableDarkness(true);
    }

    public float playerLightScale
    {
        get
        {
            return this.GetParameterFloat("playerLightScale");
        }
    }

    public float playerLightMinScale
    {
        get
        {
            return this.GetParameterFloat("playerLightMinScale");
        }
    }

    public float playerLightMaxScale
    {
        get
        {
            return this.GetParameterFloat("playerLightMaxScale");
        }
    }

    /// <summary>
    /// Left empty, so calling this on the darkness entity does nothing.
    /// </summary>
    public override void DisableAlwaysAliveAndKeepaliveEntities()
    {
    }
}
