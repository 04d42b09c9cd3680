/*
 * Leaderboard map button: Awake finds the portrait and glow textures by child name,
 * InitializeMapButton sets the portrait and hides the glow, and selection toggles the glow.
 */
using UnityEngine;

public class Top13MarshalMapButton : MonoBehaviour 
{
    private UITexture m_portrait;
    private UITexture m_glow;
    
    private void Awake()
    {
        m_portrait = base.transform.Find("LeaderBoardImage").GetComponent<UITexture>();
        m_glow = base.transform.Find("LeaderboardHolderGlow").GetComponent<UITexture>();
    }

    public void InitializeMapButton(Texture image)
    {
        m_portrait.mainTexture = image;
        m_glow.enabled = false;
    }

    public void OnSelected()
    {
        m_glow.enabled = true;
    }

    public void OnDeselect()
    {
        m_glow.enabled = false;
    }
}
