/*
 * Slides a banner bar down to a fixed height and back up with HOTween, tracked by a small state
 * machine. StartAnimation tweens the bar down; when that tween completes, the state becomes
 * Display and the drop listeners run. While in Display, Update counts time and raises the bar once
 * m_panelDisplayTime passes, and BringBannerBackUp can also be called directly; when the raise
 * completes, the state returns to None and the raise listeners run. Initialize must run first,
 * since it records the raised height and label offset that later calls reuse, and one TweenParms
 * instance is shared by every tween.
 */
using System;
using Holoville.HOTween;

using UnityEngine;
using Pelsatia;
using BellesWar;

public class PopDownPanel : PanelLogicBase 
{
	public delegate void SelectPopDownEvent();

    /// <summary>
    /// Local y the bar tweens to when shown; the raised height is read from the bar itself in
    /// Initialize.
    /// </summary>
    private const float FINAL_Y = 450.0f;

    protected enum State
    {
        None,
		AnimateIn,
        AnimateOut,
        Display,
    }

    public GameObject m_panelBar;
    public UITexture m_panelBackground;
    public UITexture m_panelIcon;
    public UILabel m_panelMessage;
    public float m_panelDisplayTime;

    public string IN_ANIMATION_NAME = "AchievementBarAnimateIn";
    public string OUT_ANIMATION_NAME = "AchievementBarAnimateOut";

    /// <summary>
    /// Reused by both tweens: each call swaps its target with NewProp and its completion handler,
    /// so any setting not overwritten carries into the next tween.
    /// </summary>
    private Holoville.HOTween.TweenParms m_animParms = new Holoville.HOTween.TweenParms();

    public SelectPopDownEvent m_selectPopDownEvent;
    public GameObject clickObject;

    public bool isDown
    {
        get
        {
            return m_isDown;
        }
    }

    private bool m_isDown;
    protected State m_state;
    protected float m_timer;
    private float m_labelXOffset;
    private float m_startY;

    private Action m_onPopDownDropEvent;
    private Action m_onPopDownRaiseEvent;
    

    public override void Initialize()
    {
        LoadAssetBundleTextures();
        
        // Captured before any SetAttributes call can move the label, so the icon layout can
        // restore it later.
        m_labelXOffset = m_panelMessage.gameObject.transform.localPosition.x;

        m_isDown = false;
        m_state = State.None;

		if (clickObject != null)
        {
            UIEventListener.Get(clickObject).onClick = PopDownClicked;
            // Clicks are accepted only while the banner is down; StartAnimation enables the
            // collider and BringBannerBackUp disables it again.
            clickObject.collider.enabled = false;
        }

        m_startY = m_panelBar.transform.localPosition.y;
        m_animParms.Prop("localPosition", new Vector3(0.0f, FINAL_Y, 0.0f));
    }

    protected virtual void Update()
    {
        State state = m_state;
        switch (state)
        {
        case State.Display:
            m_timer += Time.deltaTime;
            
            // A display time of zero or less keeps the banner down until BringBannerBackUp is
            // called from outside; with 3, it rises on the first frame the timer reaches 3.
            if (m_panelDisplayTime > 0 && m_timer >= m_panelDisplayTime)
            {
                BringBannerBackUp();
            }
            break;
        }
    }

    public void RegisterPopDownDropEvent(Action evt)
    {
        m_onPopDownDropEvent += evt;
    }
    
    public void ClearPopDownDropEvent()
    {
        m_onPopDownDropEvent = null;
    }
    
    public void RegisterPopDownRaiseEvent(Action evt)
    {
        m_onPopDownRaiseEvent += evt;
    }
    
    public void ClearPopDownRaiseEvent()
    {
        m_onPopDownRaiseEvent = null;
    }

    public void BringBannerBackUp(float delay = 0.0f)
    {
        // The target z is (panelCount + 1) * zIncrement, so with 2 panels and an increment of 10
        // the bar tweens to z 30.
        m_animParms.NewProp("localPosition", new Vector3(0.0f, m_startY, (PanelManager.instance.panelCount + 1) * PanelManager.instance.zIncrement));
        m_animParms.OnComplete(AnimateUpFinish);
        if(delay > 0.0f)
        {
            m_animParms.Delay(delay);
        }
        HOTween.To(m_panelBar.transform, 1.0f, m_animParms);
        // Cleared after the tween starts so the next tween built from the shared parameters begins
        // with no delay.
        m_animParms.Delay(0.0f);

		m_timer = 0.0f; 
        m_isDown = false;
		if (clickObject != null) { clickObject.collider.enabled = false;}
    }

    public void StartAnimation()
    {
        m_animParms.NewProp("localPosition", new Vector3(0.0f, FINAL_Y, (PanelManager.instance.panelCount + 1) * PanelManager.instance.zIncrement));
        m_animParms.OnComplete(AnimateDownFinish);
        HOTween.To(m_panelBar.transform, 1.0f, m_animParms);
        // Reported as down at once, before the tween completes.
        m_isDown = true;
		if (clickObject != null) { clickObject.collider.enabled = true; }
    }
    
    private void AnimateUpFinish()
    {
        m_state = State.None;
        if (m_onPopDownRaiseEvent != null)
        {
            m_onPopDownRaiseEvent();
        }
    }
    
    private void AnimateDownFinish()
    {
        m_timer = 0.0f;
        m_state = State.Display;
        if (m_onPopDownDropEvent != null)
        {
            m_onPopDownDropEvent();
        }
    }


	public void SetAttributes(Texture2D icon, string text, Texture2D background, SelectPopDownEvent action)
	{
		SetAttributes(icon, text, background);
		m_selectPopDownEvent = action;
	}
	
	/// <summary>
	/// Forwards clicks only when a handler was given through the four-argument SetAttributes.
	/// </summary>
	private void PopDownClicked(GameObject sender)
	{
		if (m_selectPopDownEvent != null)
		{   
			m_selectPopDownEvent();
		}
	}

    /// <summary>
    /// A null icon hides the icon and moves the label to x 0; a null background keeps the current
    /// texture.
    /// </summary>
    public void SetAttributes(Texture2D icon, string text, Texture2D background = null)
    {
        if (icon != null)
        {
            m_panelIcon.gameObject.SetActive(true);
            m_panelIcon.mainTexture = icon;
			m_panelIcon.MarkAsChanged();
            
            Vector3 nonIconLocalPos = m_panelMessage.gameObject.transform.localPosition;
            nonIconLocalPos.x = m_labelXOffset;
            m_panelMessage.gameObject.transform.localPosition = nonIconLocalPos;
        }
        else
        {
            m_panelIcon.gameObject.SetActive(false);
            
            Vector3 nonIconLocalPos = m_panelMessage.gameObject.transform.localPosition;
            nonIconLocalPos.x = 0;
            m_panelMessage.gameObject.transform.localPosition = nonIconLocalPos;
        }
        m_panelMessage.text = text;
		m_panelMessage.MarkAsChanged();
		
        if (background != null)
        {
            m_panelBackground.mainTexture = background;
			m_panelBackground.MarkAsChanged();
        }
    }
	
	public void SetText(string message)
	{
		m_panelMessage.text = message;
		m_panelMessage.MarkAsChanged();
	}

    public void SetAttributes(string message)
    {
        this.SetAttributes(null, message, null);
    }
}
