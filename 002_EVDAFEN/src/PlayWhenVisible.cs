/*
 * Keeps the tk2d animation stopped until it first comes on screen, then plays it while visible and
 * pauses it while off screen; _isStarted prevents repeated Play or Pause calls.
 */
using UnityEngine;

public class PlayWhenVisible : MonoBehaviour
{
	tk2dAnimatedSprite _sprite;
	bool _isStarted;

	void Awake()
	{
		_sprite = GetComponent<tk2dAnimatedSprite>();
		_sprite.Stop();
	}

	void OnBecameVisible()
	{
		if (_isStarted || _sprite == null)
			return;
		_isStarted = true;
		_sprite.Play();
	}

	void OnBecameInvisible()
	{
		if (!_isStarted || _sprite == null)
			return;
		_isStarted = false;
		_sprite.Pause();
	}
}
