/*
 * Exposes one shared PopupManager, an AndroidPopupManager created when the class is first used.
 */
using EVDAFEN;

public class SolmeLioPopupManager
{
	public static PopupManager Instance = new AndroidPopupManager();
}
