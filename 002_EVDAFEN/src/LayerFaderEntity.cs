/*
 * Fades a parallax layer in or out once a flag has fired a set number of times. OnActivateEvent
 * builds an alpha curve and a distortion curve, finds the layer and enables it. Update then steps
 * both curves each frame and writes alpha and distortion to the layer. When both curves finish, it
 * fires effectDoneTriggerFlag once and stops.
 */
using UnityEngine;

public class LayerFaderEntity : Entity
{		
    protected float      time;
    protected FlagCondition activateEvent;
    protected bool        isDone;
    protected ParallaxLayer tileMap;    
    protected CurveFunction curve;
    protected CurveFunction distortionCurve;
    /// <summary>
    /// Multiplies the distortion curve's value before it is written to the layer.
    /// </summary>
    private int distorsionstrength;


    protected override void Awake()
    {
        base.Awake();
        keepalive = true;
    }

    void Start()
    {        
        activateEvent = new FlagCondition(GetParameterInt("activateEventFlag"), GetParameterInt("activateEventCount"));
        activateEvent.Callback += OnActivateEvent;        
        distorsionstrength = GetParameterInt("distorsionstrength");
    }

    protected override void OnDestroy ()
    {
        base.OnDestroy ();
        if (activateEvent != null)
        {
                activateEvent.Callback -= OnActivateEvent;
                activateEvent.Dispose();
                activateEvent = null;
        }
    }
        
    void Update()
    {                
                
        // Nothing runs until activation finds the layer, and nothing runs after the effect is
        // done.
        if (tileMap == null || isDone)
            return;

        curve.Update();   
        distortionCurve.Update();


        float myAlpha = curve.Value;
        float myDist = distortionCurve.Value * distorsionstrength;
        
        tileMap.Distortion = myDist;
        tileMap.SetAlpha(myAlpha);

        // Both curves must finish. The flag fires once, because isDone stops further updates until
        // the next activation.
        bool isNowDone = (curve.IsEffectDone()) && (distortionCurve.IsEffectDone());

        if (isNowDone)        
        {            
            World.TriggerFlag(GetParameterInt("effectDoneTriggerFlag"));
            isDone = true;
        }        

    }

    public void OnActivateEvent()
    {

		curve = new CurveFunction(GetParameterFloat("rampIn"), GetParameterFloat("rampOut"), GetParameterFloat("length"));
		// The distortion timings are read as integer parameters, unlike the float timings for
		// alpha.
		distortionCurve = new CurveFunction(GetParameterInt("distorsionrampin"), GetParameterInt("distorsionrampout"),GetParameterInt("distorsionlength"));

        tileMap = World.GetParallaxLayer(GetParameterInt("affectlayer"));
        // A new activation restarts the effect with fresh curves.
        isDone = false;        
        if(tileMap != null )
        {
            tileMap.Enabled = true;
            // Calling Update right away applies the first values in the same frame the layer is
            // enabled.
            Update();  
            
        }
			
		else
				Debug.LogWarning("Can't find layer " + GetParameterInt("affectlayer"));
        
    }
  

}
