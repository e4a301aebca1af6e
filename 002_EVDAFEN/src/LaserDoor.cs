/*
 * Door that opens when the player's vessel collides with it while the vessel's current energy
 * equals the door's color. Opening triggers energy 0 on the vessel and plays the open animation.
 * It spreads colored particles and a shockwave along the door, plays a sound and destroys the
 * collider, so the vessel can pass. UpdateGfx plays the closed animation for the door's color.
 */
using UnityEngine;

public class LaserDoor : Entity
{
    public bool isVertical;
    /// <summary>
    /// 1 is red, 2 blue and 3 green, as used by the particle and animation choices below.
    /// </summary>
    public int color = 1;
    public AudioClip Sfx;

    private bool                _isOpen;
    private tk2dAnimatedSprite  _sprite;

    /// <summary>
    /// Shared by all doors, it cycles through 5 sound keys, one per opening.
    /// </summary>
    static int _audioIndex = 0;

	protected override void Awake ()
	{
		base.Awake ();
		_sprite = GetComponentInChildren<tk2dAnimatedSprite>();
	}

    void OnCollisionEnter(Collision collision)
    {
        if (!collision.gameObject.CompareTag("Player"))
            return;

        if (World.vessel.currentEnergy != color)
            return;

        Open();
    }

    void Open()
    {
        // A door opens only once; later calls return at once.
        if (_isOpen)
            return;
        _isOpen = true;

        string postfix = isVertical ? "Vertical" : string.Empty;

        _sprite.Play("LaserDoorOpen" + postfix);

        World.vessel.TriggerEnergy(0);

        // Red is the default, so color 1 and any value other than 2 or 3 use red particles.
        string particleKitName = "-red";
        switch (color)
        {
            case 2:
                particleKitName = "-blue";
                break;

            case 3:
                particleKitName = "-green";
                break;
        }

		ObjectPool.instance.GetObjectForType<Particle>().Play(particleKitName, transform.position, 1.5f);
		// Vertical doors spread their effects along z, horizontal ones along x.
		if (isVertical)
		{
			ObjectPool.instance.GetObjectForType<Particle>().Play(particleKitName, transform.position + new Vector3(0, 0, 25), 1.5f);
			ObjectPool.instance.GetObjectForType<Particle>().Play(particleKitName, transform.position + new Vector3(0, 0, -25), 1.5f);
			ObjectPool.instance.GetObjectForType<Shockwave>().Play("Big", transform.position + new Vector3(0, 0, -32), 0.7f, 8);
		}
		else
		{
			ObjectPool.instance.GetObjectForType<Particle>().Play(particleKitName, transform.position + new Vector3(25, 0, 0), 1.5f);
			ObjectPool.instance.GetObjectForType<Particle>().Play(particleKitName, transform.position + new Vector3(50, 0, 0), 1.5f);
			ObjectPool.instance.GetObjectForType<Shockwave>().Play("Big", transform.position + new Vector3(32, 0, 0), 0.7f, 8);
		}

        EVDAFEN.Audio.Play("laserdoor" + _audioIndex, Sfx, transform);
        _audioIndex = (_audioIndex + 1) % 5;

		// Removing the collider stops further collisions with the opened door.
		Destroy(collider);
    }

    void UpdateGfx()
    {
        if (_isOpen || _sprite == null)
            return;

        string postfix = isVertical? "Vertical" : string.Empty;

        // A color outside 1 to 3 plays no animation.
        switch (color)
        {
            case 1:
                _sprite.Play("LaserDoorRed" + postfix);
                break;

            case 3:
                _sprite.Play("LaserDoorGreen" + postfix);
                break;

            case 2:
                _sprite.Play("LaserDoorBlue" + postfix);
                break;
        }
    }
}
