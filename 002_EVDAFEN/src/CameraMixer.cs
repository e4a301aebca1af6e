/*
 * Blends the view from the previous active camera to the new one. StartMixing resets mixTime and
 * records both cameras. UpdateCamera then advances mixTime at 5 per second, maps it through a
 * Bezier curve to a factor, and interpolates between the two cameras' current positions. The mixer
 * chases that point by 20×deltaTime of the remaining offset until it has caught up, and afterwards
 * follows it exactly.
 */
using UnityEngine;

public class CameraMixer : GameCamera
{
    private ICamera fromCamera;
    private ICamera toCamera;
    private bool catchedUp = true;
    private BezierCurve bezierCurve;
    private float mixTime;

    public CameraMixer(Vector2 p) : base(p)
    {
        Vector2 p1;
        p1.x = 0f;
        p1.y = 0f;

        Vector2 p2;
        p2.x = 0f;
        p2.y = 0f;

        Vector2 p3;
        p3.y = 0f;
        p3.x = 0f;
        p3.y = 1f;

        Vector2 p4;
        p4.x = 1f;
        p4.y = 1f;

        // Control points end up as (0,0), (0,0), (0,1) and (1,1); only the y of the calculated
        // point is used as the factor.
        bezierCurve = new BezierCurve(p1, p2, p3, p4);
    }

    public override void UpdateCamera()
    {
        if (fromCamera == null && toCamera == null)
        {
            return;
        }

        // A full blend takes 0.2 seconds; at 60 fps each frame adds about 0.083, reaching the
        // clamp after 12 frames.
        mixTime += 5*Time.deltaTime;
        if (mixTime > 1)
        {
            mixTime = 1;
        }

        Vector2 p = bezierCurve.Calculate(mixTime);

        float bezierFactor = p.y;

        Vector2 newPos;
        if (fromCamera == null)
        {
            newPos = toCamera.WorldPos();
        }
        else
        {
            Vector2 from = fromCamera.WorldPos();
            Vector2 to = toCamera.WorldPos();
            Vector2 step = (to - from)*bezierFactor;
            newPos = from + step;
        }
        
        Vector2 r;
        Vector2 pos = WorldPos();
        r.x = newPos.x - pos.x;
        r.y = newPos.y - pos.y;

        // A factor of exactly 1 is only reached after the clamp above. Catching up also needs the
        // mixer within 0.2 units.
        if (bezierFactor == 1 && r.magnitude < 0.2f)
        {
            catchedUp = true;
        }

        Vector2 desiredPos;
        if (catchedUp)
        {
            // When the bezier is at the end, just follow the game camera directly to prevent offset problem
            desiredPos.x = newPos.x;
            desiredPos.y = newPos.y;
        }
        else
        {
            // Example: at dt 0.02 the mixer covers 40% of the remaining offset each frame.
            desiredPos.x = pos.x + r.x*20*Time.deltaTime;
            desiredPos.y = pos.y + r.y*20*Time.deltaTime;
        }

        SetWorldPos(desiredPos);
    }

    public void StartMixing(ICamera first, ICamera second)
    {
        mixTime = 0f;

        // Align camera before starting a new mix
        if (catchedUp)
        {
            // Vessel camera is dynamic so use camera current position
            if (first != null)
            {
                SetWorldPos(first.WorldPos());
            }
            else
            {
                SetWorldPos(second.WorldPos());
            }
        }

        this.catchedUp = false;
        this.fromCamera = first;
        this.toCamera = second;
    }

    public bool MixingIsDone()
    {
        // True once mixTime has been clamped to 1.
        return (mixTime == 1f);
    }
}
