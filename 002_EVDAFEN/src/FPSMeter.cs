/*
 * Counts frames in each real-time second, independent of timeScale, and draws the last full count
 * at the top left.
 */
using UnityEngine;

public class FPSMeter : MonoBehaviour
{
	private float _lastSecond;
	public int lastFPS;
	private int frames;
	private Rect rect = new Rect(5, 5, 100, 30);

	private void Start()
	{
		_lastSecond = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		float deltaTime = Time.realtimeSinceStartup - _lastSecond;
		if (deltaTime >= 1)
		{
			// Keeps the overshoot: at 1.2 s elapsed, the next window starts 0.2 s back.
			deltaTime -= 1;
			lastFPS = frames;
			frames = 1;
			_lastSecond = Time.realtimeSinceStartup - deltaTime;
		}
		else
		{
			frames++;
		}
	}

	private void OnGUI()
	{
		GUI.Label(rect, lastFPS.ToString("000"));
	}
}
