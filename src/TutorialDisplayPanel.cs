/*
 * Shows one tutorial card. DisplayTutorial sets the image, text and background, falling back to
 * defaults, stores the voice clip and arrow, and slides the container in with HOTween when an
 * Animation component exists. Update plays the voice and shows the arrow once that animation
 * stops. It keeps the card up for m_displayTime, then slides it out once the game is outside
 * DRAW_INPUT and DRAW_WAIT. Awake captures the defaults, builds the arrow lookup, and registers an
 * aspect-ratio callback that sets the off-screen x from the screen side.
 */
using UnityEngine;
using Holoville.HOTween;
using Pelsatia;

public class TutorialDisplayPanel : MonoBehaviour
{
	/// <summary>
	/// Seconds taken by each slide tween.
	/// </summary>
	private const float ANIM_TIME = 0.25f;
	
	public UITexture m_image;
	public UITexture m_background;

	public UILabel m_text;

	public GameObject m_arrowDeck;
	public GameObject m_arrowGun;
	public GameObject m_arrowKnife;

	public string m_animationIn = string.Empty;
	public string m_animationOut = string.Empty;
	public float m_displayTime = 1.0f;

	public TutorialDisplayPanel.ScreenSide m_screenSide;

	/// <summary>
	/// Deck, Gun and Knife double as indexes into m_arrows; None and Max mean no arrow.
	/// </summary>
	public enum Arrows
	{
		None = -1,
		Deck = 0,
		Gun,
		Knife,
		Max,
	}

    [SerializeField] 
	public enum ScreenSide
	{
		LEFT,
		RIGHT,
	}

	private enum State
	{
		Wait,
		AnimateIn,
		Display,
		AnimateOut,
	}

	private float m_timer;

	private State m_state;
	private GameSceneController m_gameSceneController;

	private GameObject[] m_arrows;
	private GameObject m_activeArrow;

	AudioClip m_voForDisplay;
	private float m_pitchFoVO = 1f;

	private Texture2D m_defaultImage;
	private Texture2D m_defaultBackground;

	/// <summary>
	/// Off-screen x is ±663.37 in landscape and ±442.26 otherwise, negative for LEFT.
	/// </summary>
	private float m_startX;

	[SerializeField]
	private Transform m_container;
	/// <summary>
	/// The end position is the local origin, and the start position differs only in the x set by
	/// the aspect callback.
	/// </summary>
	private Vector3 m_startPosition;
	private Vector3 m_endPosition;

	public GameSceneController gameSceneController
	{
		set
		{
			m_gameSceneController = value;
		}
	}

	public Texture2D defaultImage
	{
		set
		{
			m_defaultImage = value;
		}
	}

	public Texture2D defaultBackground
	{
		set
		{
			m_defaultBackground = value;
		}
	}

	/// <summary>
	/// The card slides in and enters AnimateIn only when an Animation component exists; otherwise
	/// only the content changes and the state is left as it was.
	/// </summary>
	public void DisplayTutorial(Texture2D image, string text, AudioClip vo = null, float pitch = 1f, 
	                            TutorialDisplayPanel.Arrows arrow = Arrows.None, Texture2D background = null)
	{
		if (m_image != null)
		{
			m_image.mainTexture = (image != null) ? image : m_defaultImage;
			m_image.MarkAsChanged();
		}

		m_text.text = text;
		// The label scale is reset to 20, 20, 1 on every display.
		m_text.gameObject.transform.localScale = new Vector3(20,20,1);
		m_text.MarkAsChanged();

		m_background.mainTexture = (background != null) ? background : m_defaultBackground;
		m_background.MarkAsChanged();

		m_voForDisplay = vo;
		m_pitchFoVO = pitch;

		// The previous arrow is hidden at once; the new one appears only after the card has
		// animated in.
		if (m_activeArrow)
		{
			m_activeArrow.SetActive(false);
		}

		if (arrow != Arrows.None && arrow != Arrows.Max)
		{
			m_activeArrow = m_arrows[(int)arrow];
		}
		else
		{
			m_activeArrow = null;
		}
        
        if (animation)
        {
            AnimateIn();
            m_state = State.AnimateIn;
        }
	}

	private void Awake()
	{
		if (m_image && m_image.mainTexture)
			m_defaultImage = m_image.mainTexture as Texture2D;

		if (m_background && m_background.mainTexture)
			m_defaultBackground = m_background.mainTexture as Texture2D;

		// Sized by Max, which is 3. An unassigned arrow stays null, and later truth checks skip
		// it.
		m_arrows = new GameObject[(int)Arrows.Max];
		m_arrows[(int)Arrows.Deck] = m_arrowDeck;
		m_arrows[(int)Arrows.Gun] = m_arrowGun;
		m_arrows[(int)Arrows.Knife] = m_arrowKnife;

		if (m_arrowDeck)
		{
			m_arrowDeck.SetActive(false);
		}

		if (m_arrowGun)
		{
			m_arrowGun.SetActive(false);
		}

		if (m_arrowKnife)
		{
			m_arrowKnife.SetActive(false);
		}

        m_startPosition = m_endPosition = Vector3.zero;

        Pelsatia.AppMonoManagerBase<Pelsatia.PanelManager>.instance.AddAspectRatioChangeMethod
            (delegate(Pelsatia.AspectRatio aspect)
             {
                 if (aspect.GetOrientation() == Pelsatia.AspectRatio.LANDSCAPE)
                 {
                     // The ScreenSide is cast to int, where 0 is LEFT.
                     m_startX = ((int)m_screenSide == 0) ? -663.37f : 663.37f;
                 }
                 else
                 {
                     m_startX = ((int)m_screenSide == 0) ? -442.26f : 442.26f;
                 }
		
                 if (m_container != null)
                 {
                     m_startPosition.x = m_startX;
                 }
             });

		// The container stays hidden until AnimateIn activates it.
		m_container.gameObject.SetActive(false);
	}

	private void AnimateIn()
	{
		m_container.transform.localPosition = m_endPosition;
		m_container.gameObject.SetActive(true);
        // HOTween.From jumps to the start position and tweens back to the end position, so the
        // card slides in from the side.
        HOTween.From(m_container, ANIM_TIME, new TweenParms().Prop("localPosition", m_startPosition));
	}

    private void AnimateOut()
    {
        // Tweens back to the off-screen start and deactivates the container when the tween
        // completes.
        HOTween.To(m_container, ANIM_TIME, new TweenParms().Prop("localPosition", m_startPosition)
                   .OnComplete(delegate(Holoville.HOTween.TweenEvent p_callbackData)
                               {
                                   m_container.gameObject.SetActive(false);
                               }));
    }
    
	void Update ()
	{
		switch (m_state)
		{
			// Waits for the Animation component to stop playing, not for the tween, before playing
			// the voice and showing the arrow.
			case State.AnimateIn:
			{
				if (!animation)
				{
					m_state = State.Wait;
				}
				else if (!animation.isPlaying)
				{
					if (m_voForDisplay != null)
					{
						m_gameSceneController.interfaces.audio.PlaySound(m_voForDisplay, -1.0f, m_pitchFoVO, true, BellesWar.AudioClipPolyphonyType.DEFAULT);
					}

					if (m_activeArrow)
					{
						m_activeArrow.SetActive(true);
					}

					m_timer = 0.0f;
					m_state = State.Display;
				}
			}
			break;
			case State.Display:
			{
				// With a scene controller, the card retracts only outside DRAW_INPUT and
				// DRAW_WAIT, so it can stay longer than m_displayTime while a draw is in progress.
				m_timer += Time.deltaTime;

				if (m_timer >= m_displayTime)
				{
					if (m_gameSceneController)
					{
                        if (m_gameSceneController.state.CurrentState() != GameSceneState.DRAW_INPUT &&
							m_gameSceneController.state.CurrentState() != GameSceneState.DRAW_WAIT)
						{
							if (animation)
							{
								AnimateOut();
							}

							if (m_activeArrow)
							{
								m_activeArrow.SetActive(false);
							}
							m_state = State.AnimateOut;
						}
					}
					else
					{
						if (animation)
						{
							AnimateOut();
						}
						
						if (m_activeArrow)
						{
							m_activeArrow.SetActive(false);
						}
						m_state = State.AnimateOut;
					}
				}
			}
			break;
			case State.AnimateOut:
			{
				// Both paths return to Wait, where Update does nothing until the next
				// DisplayTutorial call.
				if (!animation)
				{
					m_state = State.Wait;
				}
				else if (!animation.isPlaying)
				{
					m_state = State.Wait;
				}
			}
			break;

			case State.Wait:
			default:
			break;
		}
	}
}
