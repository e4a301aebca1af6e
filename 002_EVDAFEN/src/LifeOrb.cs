/*
 * Pickup that the player's vessel collects by entering its trigger. The orb registers itself with
 * the world on Start. On pickup it asks the vessel to take it, shows a shockwave and particles,
 * and hides its sprite. It can be taken only once.
 */
using UnityEngine;

public class LifeOrb : Entity
{
    public AudioClip Sfx;

    static int _audioIndex = 0;

    bool                _isTaken;
    tk2dAnimatedSprite  _sprite;
    /// <summary>
    /// Finds the child animated sprite on first use and caches it.
    /// </summary>
    tk2dAnimatedSprite sprite
    {
        get
        {
            if (_sprite == null)
                _sprite = GetComponentInChildren<tk2dAnimatedSprite>();
            return _sprite;
        }
    }

    /// <summary>
    /// When base.PostInit returns false and the component is disabled, the sprite is hidden as
    /// OnDisable would hide it.
    /// </summary>
    public override bool PostInit()
    {
        if (base.PostInit())
        {
            return true;
        }

        if (!enabled)
            OnDisable();

        return false;
    }

    void Start()
    {
        World.RegisterLifeOrb();
    }

    void OnEnable()
    {
        // A taken orb stays hidden when it is enabled again.
        sprite.enabled = !_isTaken;
        sprite.Play();
    }

    void OnDisable()
    {
        if (sprite != null)
            _sprite.enabled = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (_isTaken)
            return;

        if (!other.CompareTag("Player"))
            return;

        // The sound plays only when the vessel reports the orb as used; the effects and the taking
        // happen either way.
        if (World.vessel.TriggerLifeOrb(transform.position))
        {
            EVDAFEN.Audio.Play("lifeorb" + _audioIndex, Sfx, World.vessel.transform.position);
            // Cycles through 15 sound keys shared by all orbs.
            _audioIndex = (_audioIndex + 1) % 15;
        }

        SpawnShockwave();
        SpawnParticle();
        DisableRenderer();

        _isTaken = true;
        freezable = false;
    }

    void DisableRenderer()
    {
        sprite.renderer.enabled = false;
        sprite.enabled = false;
    }

    public void SpawnParticle()
    {        
        ObjectPool.instance.GetObjectForType<Particle>().Play(string.Empty, transform.position, 1.5f);        
    }

    public void SpawnShockwave()
    {
        ObjectPool.instance.GetObjectForType<Shockwave>().Play(string.Empty, transform.position, 0.3f, 10);        
    }
}
