/*
 * Adds realtime invoke and cancel calls to any MonoBehaviour by delegating to
 * InvokeRealtimeBehaviour helper components on the same GameObject, one helper per message name
 * and target script. Invoking finds or creates the matching helper and hands it the target,
 * message and delay. Cancelling only acts on an existing helper and never creates one. A null
 * target or message throws ArgumentNullException.
 */
using UnityEngine;
using System;

public static class MonoBehaviourExtensions
{
    public static void InvokeRealtime(this MonoBehaviour pMonoBehaviour, string pMessage, float pSeconds)
    {
        if (pMonoBehaviour == null)
        {
            throw new ArgumentNullException("pMonoBehaviour");
        }
        if (pMessage == null)
        {
            throw new ArgumentNullException("pMessage");
        }

        var realtimeBehaviour = GetOrCreateBehaviour(pMonoBehaviour, pMessage);
        realtimeBehaviour.InvokeRealtime(pMonoBehaviour, pMessage, pSeconds);
    }

    public static void CancelInvokeRealtime(this MonoBehaviour pMonoBehaviour, string pMessage)
    {
        if (pMonoBehaviour == null)
        {
            throw new ArgumentNullException("pMonoBehaviour");
        }
        if (pMessage == null)
        {
            throw new ArgumentNullException("pMessage");
        }

        var realtimeBehaviour = GetBehaviour(pMonoBehaviour, pMessage);
        if (realtimeBehaviour != null)
        {
            realtimeBehaviour.CancelInvokeRealtime();
        }
    }

    static InvokeRealtimeBehaviour GetOrCreateBehaviour(MonoBehaviour pMonoBehaviour, string pMessage)
    {
        var realtimeBehaviours = pMonoBehaviour.gameObject.GetComponents<InvokeRealtimeBehaviour>();
        foreach (var realtimeBehaviour in realtimeBehaviours)
        {
            // A helper matches only when both its Message and its TargetScript agree, so two
            // scripts on one GameObject that schedule the same message get separate helpers.
            if (realtimeBehaviour.Message == pMessage && realtimeBehaviour.TargetScript == pMonoBehaviour)
            {
                return realtimeBehaviour;
            }
        }
        // Only Message is set here; the target script is passed to the helper in the
        // InvokeRealtime call that follows.
        var newRealtimeBehaviour = pMonoBehaviour.gameObject.AddComponent<InvokeRealtimeBehaviour>();
        newRealtimeBehaviour.Message = pMessage;
        return newRealtimeBehaviour;
    }

    static InvokeRealtimeBehaviour GetBehaviour(MonoBehaviour pMonoBehaviour, string pMessage)
    {
        var realtimeBehaviours = pMonoBehaviour.GetComponents<InvokeRealtimeBehaviour>();
        foreach (var realtimeBehaviour in realtimeBehaviours)
        {
            if (realtimeBehaviour.Message == pMessage && realtimeBehaviour.TargetScript == pMonoBehaviour)
            {
                return realtimeBehaviour;
            }
        }
        return null;
    }
}
