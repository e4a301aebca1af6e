/*
 * When its activate flag has fired the set number of times, sets the layer given by affectlayer to
 * the layerstate value. The subscription is released on destroy.
 */
using UnityEngine;

public class LayerToggleEntity : Entity
{
    private FlagCondition activateEvent;

    private void Start()
    {
        activateEvent = new FlagCondition(GetParameterInt("activateEventFlag"), GetParameterInt("activateEventCount"));
        activateEvent.Callback += OnActivateEvent;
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

    private void OnActivateEvent()
    {
        World.SetLayerEnabled(GetParameterInt("affectlayer"), GetParameterBool("layerstate"));
    }
}
