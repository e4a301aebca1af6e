/*
 * Plays a one-shot unlock effect and then destroys its own object: the sound plays at 1 second,
 * the particles at 1.25 seconds, and the object is removed at 3.25 seconds after Start.
 */
using UnityEngine;
using System.Collections;


public class UnlockAllEffect : MonoBehaviour {
	public GameObject UnlockParticle;
	public AudioClip UnlockSound;
	private ParticleSystem _unlockParticle;

    public float UnlockDelay{
		get { return 1.66f; }
	}

	// Use this for initialization
	void Start () {		
		_unlockParticle = UnlockParticle.GetComponent<ParticleSystem>();
		StartCoroutine("Animate");
	}
		
	
	private IEnumerator Animate ()  {
		yield return new WaitForSeconds(1f);
        EVDAFEN.Audio.Play("Unlock", UnlockSound);
		
		yield return new WaitForSeconds(.25f);
		_unlockParticle.Play();
		

		
		yield return new WaitForSeconds(2f);
		Destroy(this.gameObject);
	}
}
