/*
 * Routes every popup to NativeDialogs: the one- and two-button messages are packed into a button
 * array for a shared helper, and the prompts open a dialog passing true where messages pass false,
 * then turn the pressed button index and entered text into each callback's arguments. Loader calls
 * pass straight through.
 */
namespace EVDAFEN
{
    /// <summary>
    /// The device's native dialogs. A prompt has OK (confirms) and Cancel buttons.
    /// </summary>
    public class AndroidPopupManager : PopupManager
    {
        public override void ShowMessageWithButton(string pTitle, string pMsg, string pBtn, MessageCallback pOnResponse) {
            ShowMessageWithButtons(pTitle, pMsg, new string[] { pBtn }, pOnResponse);
        }

        public override void ShowMessageWithButtons(string pTitle, string pMsg, string pBtn1, string pBtn2, MessageCallback pOnResponse) {
            ShowMessageWithButtons(pTitle, pMsg, new string[] { pBtn1, pBtn2 }, pOnResponse);
        }

        void ShowMessageWithButtons(string pTitle, string pMsg, string[] pButtons, MessageCallback pOnResponse) {
            // Only the pressed button's index reaches the callback and the text is dropped; a null
            // callback is allowed.
            NativeDialogs.Show(pTitle, pMsg, pButtons, false, delegate(int pButton, string pText) {
                if (pOnResponse != null) pOnResponse(pButton);
            });
        }

        public override void ShowPrompt(string pTitle, string pMsg, string pPlaceholder, SingleFieldPromptCallback pCallback) {
            NativeDialogs.Show(pTitle, pMsg, new string[] { "OK", "Cancel" }, true, delegate(int pButton, string pText) {
                // OK is the first button, so index 0 means confirmed.
                if (pCallback != null) pCallback(pButton == 0, pText);
            });
        }

        /// <summary>
        /// The two fields are answered as one text, the first line and the second.
        /// </summary>
        public override void ShowPromptWithTwoFields(string pTitle, string pMsg, string pPlaceholder1, string pPlaceholder2, DoubleFieldPromptCallback pCallback) {
            NativeDialogs.Show(pTitle, pMsg, new string[] { "OK", "Cancel" }, true, delegate(int pButton, string pText) {
                // Splits on newlines: "ann\nsecret" gives ("ann", "secret"), "ann" gives ("ann",
                // ""), and null text gives ("", ""); lines after the second are dropped.
                string[] fields = (pText ?? string.Empty).Split('\n');
                if (pCallback != null) pCallback(pButton == 0, fields[0], fields.Length > 1 ? fields[1] : string.Empty);
            });
        }

        public override void ShowPasswordPrompt(string pTitle, string pMsg, string pPlaceholder, DoubleFieldPromptCallback pCallback) {
            // The same placeholder is used for both fields.
            ShowPromptWithTwoFields(pTitle, pMsg, pPlaceholder, pPlaceholder, pCallback);
        }

        public override void ShowLoader(string pText) {
            NativeDialogs.ShowLoader(pText);
        }

        public override void HideLoader() {
            NativeDialogs.HideLoader();
        }
    }
}
