/*
 * Enemy with three hit points that stays in the world after dying. Each health change swaps its
 * sprite to the matching damage frame, and at zero health it fires its die flag and hides its
 * light and pulse sprite. While it is alive, Update fades the pulse sprite in and out. Editor and
 * runtime setup share one path, which picks the sprite set from the type and color parameters and
 * shows frame 0.
 */
using UnityEngine;

public class Generator : Enemy
{
    public tk2dSprite PulseSprite;
    public tk2dSprite Gfx;

    public LightEntity lightEntity;

    public string _spriteName;

    // Pulsing
    private float pulseTimer = 0;
    private float pulseAlpha = 0;

    protected override void Start ()
    {
        base.Start();
        maxHealth = 3;
        Health = maxHealth;
        removeFromWorldOnDeath = false;
        lightEntity.SetVisible(GetParameterBool("hasLightEntity"));
    }

    protected override void OnHealthChanged()
    {
        // The frame index is the damage taken: Health 3 gives frame 0, Health 1 gives frame 2 and
        // Health 0 gives frame 3.
        Gfx.spriteId = Gfx.GetSpriteIdByName(_spriteName + "/" + (3 - Health));
        if (Health == 0)
        {
            World.TriggerFlag(dieFlag);
            if (lightEntity != null)
                lightEntity.SetVisible(false);
            if (PulseSprite != null)
                PulseSprite.enabled = false;
        }
    }

    public override void Update()
    {
        base.Update();
        if (Health <= 0)
            return;
        pulseTimer += Time.deltaTime;
        // Alpha swings between 0 and 0.5 on a 0.8 Hz sine, one full cycle every 1.25 seconds.
        pulseAlpha = Mathf.Sin(pulseTimer * Mathf.PI * 2 * 0.8f) * 0.25f + 0.25f;
        PulseSprite.color = new Color(1, 1, 1, pulseAlpha);
    }

    public override void InitParametersInEditor ()
    {
        base.InitParametersInEditor();
        lightEntity.SetVisible(GetParameterBool("hasLightEntity"));

        if (GetParameterInt("type") == 0)
        {
            _spriteName = "entity_generator_" + GetParameterString("color");
        }
        else
        {
            _spriteName = "entity_generator_desert_" + GetParameterString("color");
        }

        Gfx.spriteId = Gfx.GetSpriteIdByName(_spriteName + "/0");
    }
    public override void InitParametersInRuntime ()
    {
        InitParametersInEditor();
    }

    public void SetChildedLight(bool b)
    {
        lightEntity.SetVisible(b);
    }
}
