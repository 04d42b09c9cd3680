/*
 * Popup with a title, a message, up to two buttons, and a spinning texture shown only for waiting
 * popups. initializeDialog fills the text, names the two button handler methods, records the
 * button layout and lays the buttons out through SetLayoutAndDynamicUi. SetupButton then points
 * each button's UIButtonMessage at one of those handlers and stores its action. A click runs that
 * button's action and, if the button was set up as BACK, also runs the close callbacks gathered by
 * OnClose. SetupButton depends on initializeDialog running first, because that is where the
 * handler names are filled in.
 */
using Holoville.HOTween;
using Pelsatia;

public class PopupNormal : PopupBase {
	public const string PREFAB_PATH = "Common/PopupNormal";

	#region Show/Hide Animation
	[UnityEngine.SerializeField] protected UITexture m_animationTexture;
	#endregion

	#region Variables
	public UnityEngine.GameObject m_dimmerSpriteObject; //dimmer of the background

	public UnityEngine.GameObject m_messageLabelObject; //body text
	public UnityEngine.GameObject[] m_buttonObjects; //array of all buttons
	public UnityEngine.GameObject m_titleLabelObject; //title text

	private System.Action m_onClose;
	private Holoville.HOTween.TweenParms parms = new TweenParms();

	/// <summary>
	/// Index of the button whose click also runs m_onClose; -1 means no button closes the popup.
	/// </summary>
	private int m_closeIndex = -1;
	private PopupNormalButtonLayout m_dialogType = PopupNormalButtonLayout.TwoButton;
	/// <summary>
	/// In both arrays, index 0 belongs to the left button and 1 to the right, matching the handler
	/// names set in initializeDialog.
	/// </summary>
	private string[] m_buttonMethod = new string[2];
	private Pelsatia.DialogueAction[] m_buttonAction = new Pelsatia.DialogueAction[2];
	#endregion

	#region Constants
    public static string prefabPath { get { return PREFAB_PATH; } }
	#endregion

	#region Dialog
	public override void Initialize() {
        LoadAssetBundleTextures();
	}

	public override void SetLayout( AspectRatio aspect ) {
        // m_buttonObjects needs at least two entries: 0 is the left button and 1 the right.
        UnityEngine.GameObject btnLeftObj = m_buttonObjects[0];
		UnityEngine.GameObject btnRightObj = m_buttonObjects[ 1 ];

		float buttonScaleLandscape = 1.325f;
		float buttonScaleDefault = 1.0f;
		
		switch ( m_dialogType ) {
			case PopupNormalButtonLayout.NoButton:
				btnLeftObj.SetActive( false );
				btnRightObj.SetActive( false );
				break;
			case PopupNormalButtonLayout.SingleButton:
				btnLeftObj.SetActive( true );
				btnRightObj.SetActive( false );

				// Through SetLayoutAndDynamicUi the aspect is always LANDSCAPE, so this branch is
				// the one taken on that path.
				switch ( aspect.GetOrientation() ) {
					case AspectRatio.LANDSCAPE:
						btnLeftObj.Position( 0, -243.3f );
						btnLeftObj.Scale( buttonScaleLandscape, buttonScaleLandscape );
						break;
					default:
                        btnLeftObj.Position( 0, -160.2333f );
						btnLeftObj.Scale( buttonScaleDefault, buttonScaleDefault );
						break;
				}
				break;
			// The two buttons sit symmetrically about the centre: at -215 and 215 with scale 1.325
			// in landscape, and at -125 and 125 with scale 1 otherwise.
			case PopupNormalButtonLayout.TwoButton:
				btnLeftObj.SetActive( true );
				btnRightObj.SetActive( true );

				switch ( aspect.GetOrientation() ) {
					case AspectRatio.LANDSCAPE:
						btnLeftObj.Position( -215f, -243.3f );
						btnRightObj.Position( 215f, -243.3f );
						btnLeftObj.Scale( buttonScaleLandscape, buttonScaleLandscape );
						btnRightObj.Scale( buttonScaleLandscape, buttonScaleLandscape );
						break;
					default:
						btnLeftObj.Position( -125f, -160.2333f );
						btnRightObj.Position( 125f, -160.2333f );
						btnLeftObj.Scale( buttonScaleDefault, buttonScaleDefault );
						btnRightObj.Scale( buttonScaleDefault, buttonScaleDefault );
						break;
				}
				break;
			default:
				break;
		}
	}


	public void SetupButton( PopupButtons buttonId, Pelsatia.DialogueAction action, string buttonString,
							Pelsatia.PopupButtonType type ) {
		int id = (int)buttonId;
		// The UIButtonMessage calls functionName on this GameObject, which is ButtonLeft or
		// ButtonRight. Those names are set only by initializeDialog.
		var btnMsg = m_buttonObjects[ id ].GetComponent<UIButtonMessage>();
		btnMsg.target = gameObject;
		btnMsg.functionName = m_buttonMethod[ id ];
		m_buttonAction[ id ] = action;

		
		var btn = m_buttonObjects[id].GetComponent<UIButton>();
		var label = btn.transform.Find("Label").GetComponent<UILabel>();
		if (label != null) {
			label.text = buttonString;
		}

		// Makes sure m_onClose is non-null before any button can run it.
		if ( m_onClose == null ) {
			m_onClose = PanelManager.NoOperation;
		}

		// Only the last button set up as BACK is remembered.
		if ( type == Pelsatia.PopupButtonType.BACK ) {
			m_closeIndex = (int)buttonId;
		}
	}

	public void initializeDialog( PopupNormalButtonLayout dialogType, string dialogTitle, string dialogMessage, PopupType popupType ) {
		transform.localPosition = new UnityEngine.Vector3( 0, 0, -100 );
		m_dimmerSpriteObject.transform.localScale = new UnityEngine.Vector3( 4000, 1, 4000 );

		// Empty title or message strings leave the prefab's existing label text in place.
		if ( dialogMessage.Length > 0 ) {
			var dialogMessageCom = m_messageLabelObject.GetComponent<UILabel>();
			dialogMessageCom.text = dialogMessage;
		}

		if ( dialogTitle.Length > 0 ) {
			var dialogTitleCom = m_titleLabelObject.GetComponent<UILabel>();
			dialogTitleCom.text = dialogTitle;
		}

		m_buttonMethod[ 0 ] = "ButtonLeft";
		m_buttonMethod[ 1 ] = "ButtonRight";

		m_dialogType = dialogType;

		// Update default layout on creation
		SetLayoutAndDynamicUi( PanelManager.GetAspectRatio() );
		m_animationTexture.gameObject.SetActive( popupType == PopupType.WAITING );
		if ( popupType == PopupType.WAITING ) {
			// Each loop adds 180 degrees of z rotation over 1 second. Loops of -1 with the
			// Incremental type keep it turning indefinitely.
			parms.Prop( "rotation", new UnityEngine.Vector3( 0, 0, 180 ) );
			parms.Loops( -1, LoopType.Incremental );
			HOTween.To( m_animationTexture.transform, 1, parms );
		}
	}

	public void UpdateDialogMessage( string newMsg ) {
		// An empty string is ignored, so this method cannot blank the message.
		if (newMsg.Length > 0 ) {
			var dialogMessageCom = m_messageLabelObject.GetComponent<UILabel>();
			dialogMessageCom.text = newMsg;
		}
	}

	/// <summary>
	/// null resets the close callbacks to NoOperation. Otherwise each action is appended in order,
	/// so OnClose(a, b) after SetupButton runs NoOperation, then a, then b. Calling it with no
	/// arguments passes an empty array and changes nothing. It returns this so calls can be
	/// chained.
	/// </summary>
	public PopupNormal OnClose( params System.Action[] actions ) {
		if ( actions == null ) {
			m_onClose = PanelManager.NoOperation;
		}
		else {
			for ( int i = 0; i < actions.Length; ++i ) {
				m_onClose += actions[ i ];
			}
		}
		return this;
	}
	#endregion

	#region Callbacks
	void ButtonLeft( UnityEngine.GameObject sender ) {
		ButtonLeft();
	}

	void ButtonRight( UnityEngine.GameObject sender ) {
		ButtonRight();
	}

	/// <summary>
	/// With no action stored for this button nothing happens, not even closing. The close callbacks
	/// run only after the action returns, and only when this is the BACK button.
	/// </summary>
	void ButtonLeft() {
		Pelsatia.DialogueAction action = m_buttonAction[ 0 ];
		if ( action != null ) {
			action( Pelsatia.PopupActionButton.BUTTON_LEFT );
			if ( m_closeIndex == 0 ) {
				m_onClose();
			}
		}
	}

	void ButtonRight() {
		Pelsatia.DialogueAction action = m_buttonAction[ 1 ];
		if ( action != null ) {
			action( Pelsatia.PopupActionButton.BUTTON_RIGHT );
			if ( m_closeIndex == 1 ) {
				m_onClose();
			}
		}
	}
	#endregion
}
