/*
 * Shows an achievement's progress slider and, once enabled, a countdown label that Update rewrites
 * every frame with the time left before a target duration after a start time.
 */
using UnityEngine;

public class PageAchievementProgressBar : MonoBehaviour
{
    public UISlider progressBar;
    public UILabel titleLabel;
    public UILabel descriptionLabel;
    public UILabel barLabel;
    public UILabel timeLabel;

    private System.DateTime progressStartTime;

    private bool showTimeLabel = false;
    private System.TimeSpan targetTime = new System.TimeSpan(0, 60, 0);

    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
        if (showTimeLabel)
        {
            // progressStartTime must be UTC because it is compared with UtcNow; e.g. start 10:00,
            // target 60 minutes and now 10:15:30 leave 44:30, shown as "Time Left 44:30".
            System.TimeSpan prog = System.DateTime.UtcNow - progressStartTime;
            System.TimeSpan remaining = System.TimeSpan.FromSeconds(targetTime.TotalSeconds - prog.TotalSeconds);
            timeLabel.text = "Time Left " + string.Format("{0:D2}:{1:D2}", remaining.Minutes, remaining.Seconds);
        }
    }

    public void HideProgressTime()
    {
        showTimeLabel = false;
        timeLabel.gameObject.SetActive(false);
    }

    public void ShowProgressTime(System.DateTime progressStartTime, int targetTimeMinutes)
    {
        this.progressStartTime = progressStartTime;
        targetTime = new System.TimeSpan(0, targetTimeMinutes, 0);

        showTimeLabel = true;
        timeLabel.gameObject.SetActive(true);
    }
}
