/*
 * Shows the time row of the summary. On top of the base row timing, it counts the displayed time
 * up from zero to the run's completion time over TickDuration. It reveals the previous-best labels
 * when its star event fires, or at once when forced to complete.
 */
using UnityEngine;

public class LevelCompleteTimeSection : LevelCompleteSection {
    public GameObject TitleBest;
    public GameObject TitleBestValue;

    private bool done = false;

    public override void Start() {
        base.Start();
        Title.GetComponent<SimpleText>().SetStringID("YOUR TIME");
        TitleBest.GetComponent<SimpleText>().SetStringID("YOUR BEST TIME");
        TitleBestValue.GetComponent<SimpleText>().SetText(ToTimeString(LevelCompleteScreen.PreviousBestCompletionTime));
        TitleBest.SetActive(false);
        TitleBestValue.SetActive(false);
        // The row listens to its own star event so the best-time labels appear together with the
        // star. SetComplete calls OnStar directly because a forced finish raises no star event.
        EventStar += OnStar;
    }

    private void OnDestroy() {
        EventStar -= OnStar;
    }

    public override void SetComplete() {
        base.SetComplete();
        OnStar(true);
    }

    private void OnStar(bool big) {
        TitleBest.SetActive(true);
        TitleBest.renderer.enabled = true;
        TitleBestValue.SetActive(true);
        TitleBestValue.renderer.enabled = true;
    }

    public override void Update() {
        base.Update();
        if (startTime == 0f || done) {
            return;
        }
        float currentTime = Time.time - startTime;

        // Example: at about 0.833 s, half of TickDuration, the label shows half the completion
        // time. Clamping to 1 lets the exact check below stop updates.
        float linearCounter = Mathf.Min(1, currentTime / TickDuration);
        float time = LevelCompleteScreen.Result.CompletionTime * linearCounter;
        Value.GetComponent<SimpleText>().SetText(ToTimeString(time));
        if (linearCounter == 1){
            done = true;
        }
    }

    /// <summary>
    /// Example: 84.24 splits into 24.24 seconds and 1 minute, giving "01:24.240".
    /// </summary>
    public static string ToTimeString(float time) {
        float seconds = time % 60;
        int minutes = (int)((time - seconds) / 60);
        string returnString = minutes.ToString("D2") + ":" + seconds.ToString("00.000");
        return returnString;
    }
}
