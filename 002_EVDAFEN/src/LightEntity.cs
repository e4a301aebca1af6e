/*
 * Light sprite whose uniform x/y scale comes from the scale parameter in editor and runtime setup.
 * SetVisible, which Generator calls, turns its renderer on or off.
 */
using UnityEngine;

public class LightEntity : Entity
{
    /// <summary>
    /// Found among the children on first access and cached.
    /// </summary>
    public tk2dSprite Sprite{ get { if(_sprite == null) _sprite = GetComponentInChildren<tk2dSprite>(); return _sprite;} set {_sprite = value;} }
    private tk2dSprite _sprite = null;
    public float Scale {set{transform.localScale = new Vector3(value, value,1);} }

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
        Scale = GetParameterFloat("scale");
    }

    public void SetVisible(bool hasLightEntity)
    {
        // Does nothing if no sprite or renderer is found.
        if (Sprite != null && Sprite.renderer != null)
            Sprite.renderer.enabled = hasLightEntity;
    }
		
}
