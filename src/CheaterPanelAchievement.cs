/*
 * Builds a cheat-panel entry for one achievement: its profile key, a progress value just under the
 * achievement's threshold, and a three-line button label.
 */
using BellesWar;
using Pelsatia;
using UnityEngine;

internal class CheaterPanelAchievement {
    public string buttonLabelString;
    public ProfileEnum profileEnum;
    public int cheatValue;

    private string title, subtitle;
    private int threshold;

    public CheaterPanelAchievement(string slug, Achievement clientAchievement) {
        profileEnum = AchievementHelper.GetAchievementIDByEnum(slug);
        title = clientAchievement.m_title;
        subtitle = clientAchievement.m_preEarnedDescription;
        threshold = clientAchievement.m_threshold;
        // Example: threshold 1000 gives 998, shown as "998/1000"; threshold 100 gives 99.8, which
        // rounds to 100 and is then lowered to 99.
        float newCheatValue = (float)threshold * 0.998f;
        cheatValue = Mathf.RoundToInt(newCheatValue);

        // in case the rounding gives us an exact number, decrement by one to make it shy
        if (cheatValue == threshold) {
            cheatValue = threshold - 1;
        }

        buttonLabelString = string.Concat(title, "\n", subtitle, "\n", cheatValue.ToString(), "/", threshold.ToString());
    }
}
