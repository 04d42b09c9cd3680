/*
 * Base for confirmation panels: Initialize routes clicks on the serialized OK and cancel buttons
 * to two abstract handlers, and each concrete panel implements them and receives the clicked
 * GameObject.
 */
using Pelsatia;

public abstract class ConfirmationLogicBase : PanelLogicBase {
	#region Components
	[UnityEngine.SerializeField] protected UIButton m_cancelButton;
	[UnityEngine.SerializeField] protected UIButton m_okButton;
	[UnityEngine.SerializeField] protected UILabel m_messageLabel;
	[UnityEngine.SerializeField] private UnityEngine.GameObject m_dimmerSprite;
	#endregion

	#region Methods
	public override void Initialize() {
		// Method group conversion picks the overloads that take a GameObject, so both serialized
		// buttons must be assigned before Initialize runs.
		UIEventListener.Get( m_okButton.gameObject ).onClick = OkClicked;
		UIEventListener.Get( m_cancelButton.gameObject ).onClick = CancelClicked;
	}
	#endregion

	#region Callbacks
	void CancelClicked() {
		CancelClicked( m_cancelButton.gameObject );
	}

    protected abstract void OkClicked(UnityEngine.GameObject sender);

    protected abstract void CancelClicked(UnityEngine.GameObject sender);

	#endregion
}
