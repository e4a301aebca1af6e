/*
 * Sends a named message to a target script after a delay in real time, so it still fires while
 * timeScale is zero, then removes this component.
 */
using System.Collections;
using UnityEngine;

public class InvokeRealtimeBehaviour : MonoBehaviour
{
	public string Message;
	public MonoBehaviour TargetScript;

	public void InvokeRealtime(MonoBehaviour pTargetScript, string pMessage, float pSeconds)
	{
		Message = pMessage;
		TargetScript = pTargetScript;

		// Restarting cancels any pending call, so only the latest request fires.
		StopAllCoroutines();
		StartCoroutine(InvokeCoroutine(pMessage, pSeconds));
	}

	private IEnumerator InvokeCoroutine(string pMessage, float pSeconds)
	{
		float timeToCall = Time.realtimeSinceStartup + pSeconds;
		while (timeToCall > Time.realtimeSinceStartup)
		{
			yield return 0;
		}

		if (TargetScript != null)
		{
			TargetScript.SendMessage(pMessage);
		}

		Dispose();
	}

	public void CancelInvokeRealtime()
	{
		StopAllCoroutines();

		Dispose();
	}

	private void Dispose()
	{
		TargetScript = null;
		Destroy(this);
	}
}
