/*
 * Shows the player's and opponent's result cards. It loads the suit and value textures, then
 * slides the two card groups sideways toward the screen edges, and AnimateOut slides them back.
 * Awake finds the child objects by fixed names and records their starting x positions. It also
 * records the screen corners in world space, taken from the main camera. AnimateIn and AnimateOut
 * depend on those stored values. In landscape the cards travel only 35% of the way to the edges.
 */
using UnityEngine;
using Holoville.HOTween;
using Pelsatia;

public class ResultCardOverlay : MonoBehaviour
{
    const float ANIM_TIME = 0.25f;
    /// <summary>
    /// Fraction of the edge x used as the target in landscape orientation.
    /// </summary>
    const float TV_RATIO = 0.35f;
    const string ANIMATE_IN = "ResultCardsAnimateIn";
    const string ANIMATE_OUT = "ResultCardsAnimateOut";

    /// <summary>
    /// Public, but Awake always overwrites it with the "ResultCards" child.
    /// </summary>
    public GameObject m_resultCards;

    UITexture m_opponentCardSuit;
    UITexture m_opponentCardValue;
    UITexture m_playerCardSuit;
    UITexture m_playerCardValue;
    GameObject m_opponentSuitValue;
    GameObject m_playerSuitValue;
    /// <summary>
    /// Measured once in Awake, so a later camera or resolution change is not reflected.
    /// </summary>
    Vector3 m_screenBottomLeft;
    Vector3 m_screenTopRight;
    float m_playerStartX;
    float m_opponentStartX;

    public void AnimateIn(Card.CardType opponentType, Card.Suit opponentSuit, int opponentValue, Card.CardType playerType, Card.Suit playerSuit, int playerValue)
    {
        // Textures are set even when m_resultCards is missing and no slide happens.
        SetUpCardSprite(m_opponentCardSuit, m_opponentCardValue, opponentType, opponentSuit, opponentValue);
        SetUpCardSprite(m_playerCardSuit, m_playerCardValue, playerType, playerSuit, playerValue);

        if (m_resultCards)
        {
            var playerPosition = m_playerSuitValue.transform.localPosition;
            var isLandscape = IsLandscapeOrientation();
            if(isLandscape)
            {
                // For example, with a bottom-left x of -10, landscape targets -3.5 and portrait
                // targets -10. The player group moves left and the opponent group moves right.
                playerPosition.x = m_screenBottomLeft.x * TV_RATIO;
            }
            else
            {
                playerPosition.x = m_screenBottomLeft.x;
            }
            // Only x is changed. y and z keep their current values.
            HOTween.To(m_playerSuitValue.transform,ANIM_TIME, new TweenParms().Prop("localPosition", playerPosition));
            var opponentPosition = m_opponentSuitValue.transform.localPosition;
            if(isLandscape)
            {
                opponentPosition.x = m_screenTopRight.x * TV_RATIO;
            }
            else
            {
                opponentPosition.x = m_screenTopRight.x;
            }
            HOTween.To(m_opponentSuitValue.transform,ANIM_TIME, new TweenParms().Prop("localPosition", opponentPosition));
        }
    }

    public void AnimateOut()
    {
        if (m_resultCards)
        {
            var playerPosition = m_playerSuitValue.transform.localPosition;
            // Returns to the x recorded in Awake.
            playerPosition.x = m_playerStartX;
            HOTween.To(m_playerSuitValue.transform,ANIM_TIME, new TweenParms().Prop("localPosition", playerPosition));
            var opponentPosition = m_opponentSuitValue.transform.localPosition;
            opponentPosition.x = m_opponentStartX;
            HOTween.To(m_opponentSuitValue.transform,ANIM_TIME, new TweenParms().Prop("localPosition", opponentPosition));
        }
    }

    private bool IsLandscapeOrientation()
    {
        return PanelManager.GetAspectRatio().GetOrientation() == AspectRatio.LANDSCAPE;
    }

    void Awake()
    {
        m_resultCards = transform.Find("ResultCards").gameObject;
        m_opponentSuitValue = m_resultCards.transform.Find("SpriteOpponent").gameObject;
        m_playerSuitValue = m_resultCards.transform.Find("SpritePlayer").gameObject;
        m_opponentStartX = m_opponentSuitValue.transform.localPosition.x;
        m_playerStartX = m_playerSuitValue.transform.localPosition.x;
        m_opponentCardSuit = m_opponentSuitValue.transform.Find("OpponentSuitSprite").GetComponent<UITexture>();
        m_opponentCardValue = m_opponentSuitValue.transform.Find("OpponentValueSprite").GetComponent<UITexture>();
        m_playerCardSuit = m_playerSuitValue.transform.Find("PlayerSuitSprite").GetComponent<UITexture>();
        m_playerCardValue = m_playerSuitValue.transform.Find("PlayerValueSprite").GetComponent<UITexture>();
        m_screenBottomLeft = Camera.main.ScreenToWorldPoint(Vector3.zero);
        m_screenTopRight = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight, 0));
    }

    /// <summary>
    /// Builds texture names from colour, rank and suit. The value texture is named
    /// "&lt;colour&gt;_&lt;rank&gt;_SD" and the suit texture "&lt;colour&gt;_&lt;suit&gt;_SD".
    /// </summary>
    private void SetUpCardSprite(UITexture suitSprite, UITexture valueSprite, Card.CardType type, Card.Suit suit, int cardValue)
    {
        string suitName = string.Empty;
        string cardName = string.Empty;
        switch(suit)
        {
            case Card.Suit.CLUBS:
            case Card.Suit.SPADES:
            {
                // Clubs and spades share the black prefix. Hearts and diamonds share the red one.
                cardName = "Black_";
            }
            break;
            case Card.Suit.HEARTS:
            case Card.Suit.DIAMONDS:
            {
                cardName = "Red_";
            }
            break;
            default:
            break;
        }

        switch(type)
        {
            case Card.CardType.ACE:
            {
                cardName += "A";
            }
            break;
            case Card.CardType.KING:
            {
                cardName += "K";
            }
            break;
            case Card.CardType.QUEEN:
            {
                cardName += "Q";
            }
            break;
            case Card.CardType.JACK:
            {
                cardName += "J";
            }
            break;
            // A joker adds no rank, so its value texture name is only the colour prefix plus
            // "_SD".
            case Card.CardType.JOKER:
            {
            }
            break;
            default:
            {
                // Number cards arrive one below the rank shown. For example, a cardValue of 6 for
                // a heart gives "Red_7".
                cardValue ++;
                cardName += cardValue.ToString("0");
            }
            break;
        }
        // For example, the king of spades loads "Black_K_SD".
        valueSprite.mainTexture = AppMonoManagerBase<PanelManager>.instance.GetTexture(cardName + "_SD");

        switch(suit)
        {
            case Card.Suit.CLUBS:
            {
                suitName = "Black_Clubs";
            }
            break;
            case Card.Suit.DIAMONDS:
            {
                suitName = "Red_Diamonds";
            }
            break;
            case Card.Suit.HEARTS:
            {
                suitName = "Red_Hearts";
            }
            break;
            case Card.Suit.SPADES:
            {
                suitName = "Black_Spades";
            }
            break;
        }
        // For example, a heart loads "Red_Hearts_SD".
        suitSprite.mainTexture = AppMonoManagerBase<PanelManager>.instance.GetTexture(suitName + "_SD");
    }
}
