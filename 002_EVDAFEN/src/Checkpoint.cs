/*
 * Shows or hides a child Shield as this checkpoint comes near the screen, and reports the first
 * player contact to the vessel as a checkpoint at this position. The shield is offered only while
 * the vessel's shield is below its start value and expert mode is off.
 */
using UnityEngine;

public class Checkpoint : Entity
{
    private Shield shield;
    private float _z;
    private bool HasBeenPassed;
    /// <summary>
    /// Starts true, so the first check near the screen hides the shield when the vessel is already
    /// at full shield.
    /// </summary>
    private bool isShieldVisible = true;

    void Start()
    {
        shield = GetComponentInChildren<Shield>();
        _z = transform.position.z;
        HasBeenPassed = false;
    }

    void Update()
    {
        if (shield == null)
        {
            return;
        }
        if (World.IsAboutToShowOnScreen(_z, 30f))
        {
            if (World.vessel != null)
            {
                if (World.vessel.shield < World.vessel.startShield && !UserSettings.I.expert)
                {
                    if (!isShieldVisible)
                    {
                        AddShield();
                    }
                } else if (isShieldVisible)
                {
                    RemoveShield();
                }
            }
        }
    }

    private void AddShield()
    {
        isShieldVisible = true;
        shield.Show();
    }

    private void RemoveShield()
    {
        isShieldVisible = false;
        shield.Hide();
    }

    void OnTriggerEnter(Collider other)
    {
        if (HasBeenPassed)
        {
            return;
        }
        if (!other.gameObject.CompareTag("Player"))
        {
            return;
        }
        // Set before notifying the vessel, so any later player entry returns early and the
        // checkpoint fires only once.
        HasBeenPassed = true;
        World.vessel.TriggerCheckpoint(transform.position);
    }

}
