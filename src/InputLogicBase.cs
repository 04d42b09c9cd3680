/*
 * Base for text-entry panels with a title label, a UIInput field and OK and cancel buttons.
 * Initialize hooks both buttons to abstract handlers, and each receives the clicked button's
 * GameObject.
 */
using Pelsatia;

public abstract class InputLogicBase : PanelLogicBase {
	#region Components
	[UnityEngine.SerializeField] protected UIButton m_cancelButton;
	[UnityEngine.SerializeField] protected UIButton m_okButton;
    [UnityEngine.SerializeField] protected UIInput m_textInputField;
    [UnityEngine.SerializeField] protected UILabel m_titleLabel;
	[UnityEngine.SerializeField] private UnityEngine.GameObject m_dimmerSprite;
	#endregion

	#region Methods
    public override void Initialize() {
        UIEventListener.Get(m_okButton.gameObject).onClick = OkClicked;
        UIEventListener.Get(m_cancelButton.gameObject).onClick = CancelClicked;
	}
    #endregion

    #region Callbacks
    void InputTextFieldFocus(UnityEngine.GameObject sender) {
        // Setting selected on the UIInput gives the text field keyboard focus.
        m_textInputField.selected = true;
    }

	void CancelClicked() {
		CancelClicked( m_cancelButton.gameObject );
	}

    protected abstract void OkClicked(UnityEngine.GameObject sender);

    protected abstract void CancelClicked(UnityEngine.GameObject sender);

	#endregion
}
