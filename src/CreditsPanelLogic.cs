/*
 * Plays the credits held by the child "CreditsObject" and returns to the previous panel once its
 * Credits script reports finished. It also attaches the shared back button and records a "CREDITS"
 * analytics checkpoint; Uninitialize cleans up the credits, destroys the object and detaches the
 * button.
 */
using Pelsatia;
using UnityEngine;

public class CreditsPanelLogic : PanelLogicBase
{
	private GameObject m_creditsObject;
    private GameObject m_backButtonPanel;

    private Credits m_creditsScript;
    
	/// <summary>
	/// Stops Back from being called again on later frames while isFinished stays true.
	/// </summary>
	private bool m_hasReturned;
    
	public override void Initialize()
	{
        m_backButtonPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
		m_creditsObject = transform.Find("CreditsObject").gameObject;
		m_creditsScript = m_creditsObject.GetComponent<Credits>();
        AppManagerBase<AnalyticsManager>.instance.RegisterCheckpoint("CREDITS");
	}

	private void Update()
	{
        if(m_creditsScript.isFinished && !m_hasReturned)
        {
            m_hasReturned = true;
            PanelManager.instance.Back();
        }
	}

    public override void Uninitialize()
    {
        m_creditsScript.CleanUpCredits();
		Destroy(m_creditsObject);
        Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
    }
}
