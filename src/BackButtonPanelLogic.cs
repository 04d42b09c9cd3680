/*
 * Gives panels a back control. Clicking the button or its prompt object, or pressing Escape while
 * the panel is enabled, raises confirmationEvent when it has a subscriber and otherwise calls
 * PanelManager.Back. Enable and Disable toggle the button's isEnabled. SetLayout anchors and
 * scales both objects by screen orientation.
 */
using System;
using BellesWar;
using Pelsatia;
using UnityEngine;

public class BackButtonPanelLogic : PanelLogicBase
{
    [SerializeField] private GameObject m_backPromptObject;
    [SerializeField] private UIButton m_btnBack;

    /// <summary>
    /// When any handler is subscribed, back actions raise it instead of calling PanelManager.Back.
    /// </summary>
    public event Action confirmationEvent;

    private GamepadUiController m_gamepadUiController;

    public override void Initialize()
    {
        LoadAssetBundleTextures();
        
        UIEventListener.Get(m_btnBack.gameObject).onClick = BackClicked;

        UIEventListener.Get(m_backPromptObject).onClick = BackClicked;

        // The button's anchor positions itself within the parent's UIPanel, so this panel needs a
        // parent that carries one.
        m_btnBack.GetComponent<UIAnchor>().panelContainer = 
            transform.parent.GetComponent<UIPanel>();

        // Starts with the on-screen button visible and the prompt object hidden.
        NGUITools.SetActive(m_backPromptObject, false);
        NGUITools.SetActive(m_btnBack.gameObject, true);

        m_btnBack.GetComponent<UIAnchor>().uiCamera = Camera.main;
    }

    public override void Enable(PanelEnabling reason)
    {
        if(m_btnBack != null)
        {
            m_btnBack.isEnabled = true;
        }
    }
    
    private void Update()
    {
        if(isPanelEnabled)
        {
            // Escape follows the same path as a click, but only while isPanelEnabled is true.
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                BackClicked(gameObject);
            }
        }
    }

    public override void Disable(PanelDisabling reason)
    {
        if(m_btnBack != null)
        {
            m_btnBack.isEnabled = false;
        }
    }

    public GamepadUiObject GetGamepadUiObject()
    {
        return m_backPromptObject.GetComponent<GamepadUiObject>();
    }

    private void BackClicked(GameObject sender)
    {
        if(confirmationEvent != null)
        {
            confirmationEvent();
        }
        else
        {
            PanelManager.instance.Back();
        }
    }

    private void BackClicked()
    {
        if(m_gamepadUiController.isActive)
        {
            if(confirmationEvent != null)
            {
                confirmationEvent();
            }
            else
            {
                PanelManager.instance.Back();
            }
        }
    }
    

    public override void SetLayout(AspectRatio aspect)
    {
        var orientation = aspect.GetOrientation();
        
        switch(orientation)
        {
        case AspectRatio.LANDSCAPE:
            {
                // Landscape anchors both objects at the landscape left x and scales them by the
                // landscape constant; otherwise they get the default x and scale 1. The vertical
                // anchor is 0.025 in both cases.
                m_btnBack.gameObject.Anchor(BUTTON_ANCHOR_X_LEFT_LANDSCAPE, 0.025f);
                m_backPromptObject.gameObject.Anchor(BUTTON_ANCHOR_X_LEFT_LANDSCAPE, 0.025f);

                m_btnBack.gameObject.Scale(BUTTON_SCALE_LANDSCAPE, BUTTON_SCALE_LANDSCAPE);
                m_backPromptObject.gameObject.Scale(BUTTON_SCALE_LANDSCAPE, BUTTON_SCALE_LANDSCAPE);

                break;
            }
        default: 
            {
                m_btnBack.gameObject.Anchor(BUTTON_ANCHOR_X_LEFT_DEFAULT, 0.025f);
                m_backPromptObject.gameObject.Anchor(BUTTON_ANCHOR_X_LEFT_DEFAULT, 0.025f);

                m_btnBack.gameObject.Scale(1f, 1f);
                m_backPromptObject.gameObject.Scale(1f, 1f);

                break;
            }
        }
    }
}
