/*
 * Fills in a leaderboard player card. Awake looks up each avatar, name, achievement and statistic
 * widget by exact child name. Each setter then assigns a texture or text, converting integers to
 * decimal strings, and calls MarkAsChanged so NGUI redraws the widget.
 */
using UnityEngine;

public class Top13PlayerCard : MonoBehaviour 
{
    private UITexture m_avatarImage;
    private UILabel m_playerName;
    private UITexture m_achivement01;
    private UITexture m_achivement02;
    private UITexture m_achivement03;
    private UILabel m_marshalRankCount;
    private UILabel m_marshalRatingCount;
    private UILabel m_gunUsedCount;
    private UILabel m_knifesUsedCount;
    private UILabel m_matchesWonCount;
    
    /// <summary>
    /// Every setter depends on these lookups. Transform.Find returns null for a missing child, so
    /// the GetComponent call on that result throws.
    /// </summary>
    private void Awake()
    {
        m_avatarImage = base.transform.Find("Top13AvatarImage").GetComponent<UITexture>();
        m_playerName = base.transform.Find("Top13AvatarName").GetComponent<UILabel>();
        m_achivement01 = base.transform.Find("Top13CardAchivement_001").GetComponent<UITexture>();
        m_achivement02 = base.transform.Find("Top13CardAchivement_002").GetComponent<UITexture>();
        m_achivement03 = base.transform.Find("Top13CardAchivement_003").GetComponent<UITexture>();
        m_marshalRankCount = base.transform.Find("Top13CardMarshRankNumber").GetComponent<UILabel>();
        m_marshalRatingCount = base.transform.Find("Top13CardMarshRatingNumber").GetComponent<UILabel>();
        m_gunUsedCount = base.transform.Find("Top13CardGunUsedNumber").GetComponent<UILabel>();
        m_knifesUsedCount = base.transform.Find("Top13CardKnifesUsedNumber").GetComponent<UILabel>();
        m_matchesWonCount = base.transform.Find("Top13CardMatchesWonNumber").GetComponent<UILabel>();
    }

    public void SetImage(Texture image)
    {
        m_avatarImage.mainTexture = image;
        m_avatarImage.MarkAsChanged();
    }

    public void SetAchivement01(Texture icon01)
    {
        m_achivement01.mainTexture = icon01;
        m_achivement01.MarkAsChanged();
    }

    public void SetAchivement02(Texture icon02)
    {
        m_achivement02.mainTexture = icon02;
        m_achivement02.MarkAsChanged();
    }

    public void SetAchivement03(Texture icon03)
    {
        m_achivement03.mainTexture = icon03;
        m_achivement03.MarkAsChanged();
    }

    public void SetName(string name)
    {
        m_playerName.text = name;
        m_playerName.MarkAsChanged();
    }

    /// <summary>
    /// The rank is shown as a plain integer; for example, 3 displays "3".
    /// </summary>
    public void SetMarshalRank(int rank)
    {
        m_marshalRankCount.text = rank.ToString();
        m_marshalRankCount.MarkAsChanged();
    }

    /// <summary>
    /// The rating arrives already formatted as a string, unlike the integer counts, so its
    /// formatting is up to the caller.
    /// </summary>
    public void SetMarshalRating(string rating)
    {
        m_marshalRatingCount.text = rating;
        m_marshalRatingCount.MarkAsChanged();
    }

    public void SetGunsUsed(int gunsUsed)
    {
        m_gunUsedCount.text = gunsUsed.ToString();
        m_gunUsedCount.MarkAsChanged();
    }

    public void SetKnifesUsed(int knifesUsed)
    {
        m_knifesUsedCount.text = knifesUsed.ToString();
        m_knifesUsedCount.MarkAsChanged();
    }

    public void SetMatchesWon(int matchesWon)
    {
        m_matchesWonCount.text = matchesWon.ToString();
        m_matchesWonCount.MarkAsChanged();
    }
}
