/*
 * Sets its child sprite's uniform scale and its rotation about z, in degrees, from the scale and
 * rotation parameters, both in the editor and at runtime.
 */
using UnityEngine;

public class LightConeEntity : Entity
{
    public override void InitParametersInEditor()
    {
        base.InitParametersInEditor();
        InitParameters();
    }

    public override void InitParametersInRuntime()
    {
        base.InitParametersInRuntime();
        InitParameters();
    }

    protected void InitParameters()
    {
        var tk = GetComponentInChildren<tk2dSprite>();
        tk.transform.localScale = Vector3.one * GetParameterFloat("scale");
        tk.transform.localRotation = Quaternion.Euler(0,0,GetParameterFloat("rotation"));
    }
}
