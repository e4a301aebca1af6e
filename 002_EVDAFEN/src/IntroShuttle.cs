/*
 * Plays the intro shuttle animation, switching to an expert sprite animation when the expert
 * setting is on. After 6 seconds it stops the animation and moves the shuttle to y = 1000.
 */
using UnityEngine;

public class IntroShuttle : Entity {
   
   static private string ANIMATION_NAME = "animation";

	static private float DURATION = 6f;

    // Use this for initialization
    void Start ()
	{
        if (UserSettings.I.expert)
        {
            GetComponentInChildren<tk2dAnimatedSprite>().Play("IntroShuttleExpert");	
        }

		Invoke("Remove", DURATION);
		animation.Play(ANIMATION_NAME);
    }

    void Remove()
	{
		animation.Stop();
        transform.position = new Vector3(0, 1000, 0);
    }
}
