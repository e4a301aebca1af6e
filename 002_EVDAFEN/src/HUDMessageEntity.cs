/*
 * Waits for its listenFlag to change, then shows a localized praise message on the HUD, chosen by
 * the Message parameter. The flag subscription is released on destroy.
 */
using UnityEngine;

public class HUDMessageEntity : Entity
{
    private FlagConditionChanged condition;
    private void Start()
    {
        condition = new FlagConditionChanged(GetParameterInt("listenFlag"));
        condition.Callback += onCondition;
    }

    protected override void OnDestroy ()
    {
        base.OnDestroy ();
        if (condition != null)
        {
            condition.Callback -= onCondition;
            condition.Dispose();
            condition = null;
        }
    }

    void onCondition()
    {
        string message = string.Empty;

        // Only values 0 to 3 pick a message. Any other value leaves the message empty, so nothing
        // is shown.
        switch(GetParameterInt("Message"))
        {
            case 0:
                message = Language.Get("Excellent!");
                break;
            case 1:
                message = Language.Get("Perfect!");
                break;
            case 2:
                message = Language.Get("Superb!");
                break;
            case 3:
                message = Language.Get("Outstanding!");
                break;
        }

        if (message != string.Empty) World.hud.ShowMessage(message, false);
    }
}
