/*
 * Swings a windmill's arms back and forth between two limit angles read from its parameters,
 * fastest mid-arc and slowest near the limits, with speed scaled by the world difficulty. Start
 * reads the limits in degrees and stores radians. Update then moves the angle each frame and
 * reverses direction at either limit.
 */
using UnityEngine;

public class DN2WindmillEntity : Windmill
{
    private float rotationoffset;
    private float rotation;
    private float rotationSpeedScale;
    private float rotationspeed;
    private float swayingMin;
    private float swayingMax;
    private float quadraticSpeed;
    private float constantSpeed;
    private float linearSpeed;
    private float dir = 1;

    public override void Start()
    {
        base.Start();
        
        quadraticSpeed = this.GetParameterFloat("quadraticSpeed");
        constantSpeed = this.GetParameterFloat("constantSpeed");
        swayingMax = this.GetParameterFloat("swayingMax") * Mathf.Deg2Rad;
        swayingMin = this.GetParameterFloat("swayingMin") * Mathf.Deg2Rad;
        linearSpeed = this.GetParameterFloat("linearSpeed");

        rotationspeed = GetParameterFloat("rotationspeed");
        // The offset is measured from the lower limit, so an offset of 0 starts the arms at
        // swayingMin.
        rotationoffset = swayingMin + GetParameterFloat("rotationoffset") * Mathf.Deg2Rad;

        rotation = rotationoffset;
        rotationSpeedScale = 1.0f;

	    keepalive = true;
	    freezable = false;

        dir = 1;
    }

    public override void InitParametersInEditor()
    {
        base.InitParametersInEditor();
        this.InitParameters();
    }

    public override void InitParametersInRuntime()
    {
        base.InitParametersInRuntime();
        this.InitParameters();
    }

    protected void InitParameters()
    {
        // For the silhouette texture, every child sprite switches to the same-named sprite with
        // "windmill" replaced by "windmill_shadow".
        if (this.GetParameterInt("texture") == (int)Texture.SILHOUETTE)
        {
            foreach (tk2dSprite s in GetComponentsInChildren<tk2dSprite>())
            {
                tk2dSpriteDefinition def = s.GetCurrentSpriteDef();
                s.spriteId = s.GetSpriteIdByName(def.name.Replace("windmill", "windmill_shadow"));
            }
        }
    }

    public override void Update()
    {
        if (IsPooled || !World.IsRunning)
        {
            return;
        }
     
        // This maps rotation to -1 at swayingMin and +1 at swayingMax; with limits 0 and 1 rad,
        // rotation 0.75 gives x = 0.5 and quadratic = 0.5.
        float x = ((rotation - swayingMin) / (swayingMax - swayingMin) - 0.5f) * 2.0f;
        float quadratic = 1 - Mathf.Abs(x);
        if (quadratic < 0)
            quadratic = 0;

        // At mid-arc quadratic is 1 and speed is the sum of all three terms; at a limit it is 0
        // and only constantSpeed is left.
        rotationspeed = (quadraticSpeed * quadratic * quadratic + linearSpeed * quadratic + constantSpeed) * rotationSpeedScale;
        // 0.06 * 30 makes one unit of speed equal 1.8 radians per second, independent of frame
        // rate.
        rotation += 0.06f * rotationspeed * dir * Time.deltaTime * 30;

        // The angle may pass a limit by up to one step before the direction flips.
        if (rotation <= swayingMin)
        {
            dir = 1;
        }
        else if (rotation >= swayingMax)
        {
            dir = -1;
        }

        // This is set after the speed is computed, so a difficulty change takes effect on the next
        // frame and replaces any value set by SetDifficultyTo.
        rotationSpeedScale = World.Difficulty;
        armsTransform.localRotation = Quaternion.AngleAxis(rotation * Mathf.Rad2Deg, Vector3.forward);
    }

    protected override void SetDifficultyTo(float delta)
    {
        rotationSpeedScale = delta;
    }
}
