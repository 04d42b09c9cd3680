/*
 * Plays the credits in stages driven by Update. Pairs of configured lines swoosh in from opposite
 * screen edges, fade out, and repeat for each pair. After that, labels built from the XML asset
 * scroll upward until the last one passes a height limit. Start reads timings, positions and the
 * line pairs from ConfigManager, builds one transparent label per XML entry, creates the two
 * reused swoosh labels and sets up the first pair. All labels are children of the parent panel,
 * and CleanUpCredits destroys them when the scroll ends.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// One line of a swoosh pair: the text, its resting x and y, and a font size used as the label's
/// scale.
/// </summary>
[System.Serializable]
public class SwooshCredit{
	public string m_creditText;
	public float m_xPosition;
	public float m_yPosition;
	public int m_fontSize;
	public FontStyle m_fontStyle;
	public TextAlignment m_textAlignment;
}

public class Credits : MonoBehaviour {

	public TextAsset m_creditsXml;

	private Font m_textFont;
	public UIFont m_uiFont;
	private List<UILabel> m_textElements = new List<UILabel>();
	private List<GameObject> m_creditsObjects = new List<GameObject>();

	private float m_displayDelayTime;
	private float m_scrollTime;
	private float m_scrollSpeed;
	private float m_scrollCreditSpacing;
	private Vector2 m_scrollCreditPosition;


	private SwooshCredit[] m_topLineOfCredit;
	private SwooshCredit[] m_bottomLineOfCredit;
	private SwooshCredit m_currentTopCredit;
	private SwooshCredit m_currentBottomCredit;
	private Vector3 m_currentTopLabelPos;
	private Vector3 m_destTopLabelPos;
	private Vector3 m_currentBotLabelPos;
	private Vector3 m_destBotLabelPos;
	private float m_swooshInSpeed;
	private float m_fadeOutSpeed;


	private float m_screenWidth;
	private float m_elapsedTime;
	private float m_totalSwooshTime;
	private int m_currentCreditIndex;
	private int m_totalCreditCount;


	private UILabel m_swooshTopText;
	private UILabel m_swooshBottomText;
	private GameObject m_swooshTopObject;
	private GameObject m_swooshBottomObject;

	private GameObject m_creditsPanel;
	/// <summary>
	/// Update moves SWOOSH to FADE, then back to SWOOSH for the next pair or on to SCROLL, and
	/// finally to ENDED, where it does nothing.
	/// </summary>
	private enum CreditsStage
	{
		SWOOSH,
		FADE,
		SCROLL,
		ENDED,
		MAX,
		NONE
	}

	private CreditsStage m_currentStage;

	public bool isFinished
	{
		get { return m_currentStage == CreditsStage.ENDED; }
	}

	// Use this for initialization
	void Start () {
		m_creditsPanel = transform.parent.gameObject;
		m_topLineOfCredit = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_creditData.m_topLineOfCredit;
		m_bottomLineOfCredit = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_creditData.m_bottomLineOfCredit;
		m_swooshInSpeed = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_creditData.m_swooshCreditSwooshInSpeed;
		m_fadeOutSpeed = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_creditData.m_swooshCreditFadeOutSpeed;
		m_totalSwooshTime = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_creditData.m_swooshCreditTravelTime;
		m_displayDelayTime = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_creditData.m_scrollCreditDisplayDelayTime;
		m_scrollTime = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_creditData.m_scrollCreditTime;
		m_scrollSpeed = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_creditData.m_scrollCreditSpeed;
		m_scrollCreditSpacing = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_creditData.m_scrollCreditSpacing;
		m_scrollCreditPosition = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_creditData.m_scrollCreditPosition;

		// Must follow the reads above, because ParseXml places labels from m_scrollCreditPosition
		// and m_scrollCreditSpacing under m_creditsPanel.
		LoadXml();

		m_screenWidth = Camera.main.pixelWidth;
		

		m_currentCreditIndex = 0;
		m_elapsedTime = 0.0f;
		
		// The pair count comes from non-null top entries only. The bottom array is read with the
		// same index, so it must be at least as long.
		for(int i = 0; i < m_topLineOfCredit.Length; i++)
		{
			if(m_topLineOfCredit[i] != null)
			{
				m_totalCreditCount++;
			}
		}

		
		m_swooshTopObject = new GameObject();
		m_swooshTopObject.transform.parent = m_creditsPanel.transform;

		m_swooshTopText = m_swooshTopObject.AddComponent<UILabel>();
		m_swooshTopObject.layer = LayerMask.NameToLayer("UI");

		m_swooshBottomObject = new GameObject();
		m_swooshBottomObject.transform.parent = m_creditsPanel.transform;

		m_swooshBottomText = m_swooshBottomObject.AddComponent<UILabel>();
		m_swooshBottomObject.layer = LayerMask.NameToLayer("UI");

		m_currentTopLabelPos = new Vector3();
		m_destTopLabelPos = new Vector3();
		m_currentBotLabelPos = new Vector3();
		m_destBotLabelPos = new Vector3();

		// Needs both swoosh labels to exist, so it runs after they are created.
		SetUpSwooshCredit();
		m_currentStage = CreditsStage.SWOOSH;

	}

	void Shutdown()
	{
		
	}
	

	void Update () 
	{
		switch(m_currentStage)
		{
		case CreditsStage.SWOOSH:
			SwooshStage();
			break;
		case CreditsStage.FADE:
			FadeStage();
			break;
		case CreditsStage.SCROLL:
			ScrollStage();
			break;
		case CreditsStage.ENDED:
			break;
		}
		
	}
	
	/// <summary>
	/// Each frame lerps from the current position toward the target by a growing fraction, so the
	/// labels ease in. With speed 2 and travel time 1, this takes about half a second.
	/// </summary>
	void SwooshStage()
	{
		//update current and destination
		m_elapsedTime += Time.deltaTime * m_swooshInSpeed;
		if(m_elapsedTime >= m_totalSwooshTime)
		{
			m_currentStage = CreditsStage.FADE;
			// m_elapsedTime now serves as the alpha for FadeStage, starting fully opaque.
			m_elapsedTime = 1.0f;
			//move top and bottom labels to destination
			m_currentTopLabelPos = m_destTopLabelPos;
			m_currentBotLabelPos = m_destBotLabelPos;
		}
		else
		{
			m_currentTopLabelPos = Vector3.Lerp(m_currentTopLabelPos, m_destTopLabelPos, m_elapsedTime/m_totalSwooshTime);
			m_currentBotLabelPos = Vector3.Lerp(m_currentBotLabelPos, m_destBotLabelPos, m_elapsedTime/m_totalSwooshTime);
			m_swooshTopText.transform.localPosition = m_currentTopLabelPos;
			m_swooshBottomText.transform.localPosition = m_currentBotLabelPos;
		}
		
	}


	/// <summary>
	/// Lowers alpha by fadeOutSpeed per second, so a speed of 0.5 takes two seconds. At zero it
	/// sets up the next pair, or starts scrolling after the last pair.
	/// </summary>
	void FadeStage()
	{
		//fade out the text
		if(m_elapsedTime <= 0.0f)
		{
			m_currentCreditIndex++;
			if(m_currentCreditIndex < m_totalCreditCount)
			{
				SetUpSwooshCredit();
				m_elapsedTime = 0.0f;
				m_currentStage = CreditsStage.SWOOSH;
			}
			else
			{
				m_currentStage = CreditsStage.SCROLL;
			}
		}
		else
		{
			m_elapsedTime -= Time.deltaTime * m_fadeOutSpeed;
			Color top = m_swooshTopText.color;
			top.a = m_elapsedTime;
			m_swooshTopText.color = top;
			Color bot = m_swooshBottomText.color;
			bot.a = m_elapsedTime;
			m_swooshBottomText.color = bot;
			
		}
		
	}

	/// <summary>
	/// Waits out the display delay and then the scroll time, one after the other, before moving
	/// anything. Each label then rises by m_scrollSpeed per second and turns opaque once its local
	/// y passes −300. The stage ends when the last label passes 512.
	/// </summary>
	void ScrollStage()
	{
		if(m_displayDelayTime >= 0.0f)
		{
			m_displayDelayTime -= Time.deltaTime;
		}
		else if(m_scrollTime >= 0.0f)
		{
			m_scrollTime -= Time.deltaTime;
		}
		else
		{
			float frameDistance = m_scrollSpeed * Time.deltaTime;

			Vector3 move = new Vector3(0.0f, frameDistance, 0.0f);

			foreach(UILabel credit in m_textElements)
			{
				credit.transform.Translate(move, Space.Self);
				if(credit.transform.localPosition.y > -300.0f)
				{
					Color n = credit.color;
					n.a = 1.0f;
					credit.color = n;
				}
			}
		}
		
		int lastToScroll = m_textElements.Count - 1;

		if(m_textElements[lastToScroll].transform.localPosition.y > 512.0f)
		{
			CleanUpCredits();
			m_currentStage = CreditsStage.ENDED;
		}
		
	}

	/// <summary>
	/// Each &lt;credit&gt; child named title or name becomes one scrolling label. Titles keep their
	/// whitespace and names are trimmed. The size attribute must parse as an integer. Any other
	/// child node still reaches ParseXml with empty text and size 0, taking up a spacing slot.
	/// </summary>
	private void LoadXml()
	{
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, the parser fetches no external entities or DTDs.
		xmlDoc.XmlResolver = null;

		xmlDoc.LoadXml(m_creditsXml.text);

		XmlNodeList nodeList = xmlDoc.GetElementsByTagName("credit");

		foreach (XmlNode credit in nodeList)
		{
			XmlNodeList childNodes = credit.ChildNodes;
			 
			foreach(XmlNode creditSegment in childNodes)
			{
				string text = string.Empty;
				int size = 0;
				
				if(creditSegment.Name == "title")
				{
					text = creditSegment.InnerText;
					size = System.Xml.XmlConvert.ToInt32(creditSegment.Attributes["size"].Value);
				}
				
				if(creditSegment.Name == "name")
				{
					text = creditSegment.InnerText.Trim();
					size = System.Xml.XmlConvert.ToInt32(creditSegment.Attributes["size"].Value);
				}

				ParseXml(text, size);
			}
		}
	}

	/// <summary>
	/// Stacks labels downward in creation order. With a spacing of 40, the third label sits 80
	/// below the configured y. Labels start transparent until ScrollStage reveals them.
	/// </summary>
	private void ParseXml(string credit, int fontSize)
	{
		GameObject gObject = new GameObject();
		gObject.transform.parent = m_creditsPanel.transform;
		gObject.name = "Credit " + credit;

		UILabel gText = gObject.AddComponent<UILabel>();
		gText.gameObject.layer = LayerMask.NameToLayer("UI");

		gText.text = credit;
		gText.font = m_uiFont;
		gText.effectStyle = UILabel.Effect.Outline;

		Vector3 scale = new Vector3(fontSize, fontSize, 1.0f);
		gText.transform.localScale = scale;

		// Taken from the panel only to keep its z; x and y are replaced below.
		Vector3 position = m_creditsPanel.transform.localPosition;
		position.x = m_scrollCreditPosition.x;
		position.y = m_scrollCreditPosition.y;

		int size = m_creditsObjects.Count;
		position.y -= (size * m_scrollCreditSpacing);
		gText.transform.localPosition =  position;

		//make them transparent
		Color textColor = gText.color;
		textColor.a = 0.0f;
		gText.color = textColor;

		m_creditsObjects.Add(gObject);
		m_textElements.Add(gText);
	}

	/// <summary>
	/// Destroys the scroll labels and both swoosh labels but leaves the lists populated; after
	/// ENDED, Update no longer touches them.
	/// </summary>
	public void CleanUpCredits()
	{
		foreach(GameObject t in m_creditsObjects)
		{
			Destroy(t);
		}
		Destroy(m_swooshTopObject);
		Destroy(m_swooshBottomObject);
	}

	/// <summary>
	/// The top line starts one screen width to the left and the bottom line one screen width to the
	/// right. Both slide to their configured x at a fixed y; on a 1024-pixel screen the top line
	/// starts at x −1024. Alpha is reset to 1 to undo the previous fade.
	/// </summary>
	private void SetUpSwooshCredit()
	{
		//top line of credit
		m_currentTopCredit = m_topLineOfCredit[m_currentCreditIndex];

		m_currentTopLabelPos = m_swooshTopText.transform.localPosition;
		m_currentTopLabelPos.x = -m_screenWidth;
		m_currentTopLabelPos.z = 0.0f;
		m_currentTopLabelPos.y = m_topLineOfCredit[m_currentCreditIndex].m_yPosition;
		m_destTopLabelPos = m_currentTopLabelPos;
		m_destTopLabelPos.x = m_topLineOfCredit[m_currentCreditIndex].m_xPosition; 
		m_destTopLabelPos.z = 0.0f;
		m_destTopLabelPos.y = m_topLineOfCredit[m_currentCreditIndex].m_yPosition;


		m_swooshTopObject.name = "SwooshTopLabel";
		m_swooshTopText.text = m_currentTopCredit.m_creditText;
		m_swooshTopText.font = m_uiFont;
		m_swooshTopText.effectStyle = UILabel.Effect.Outline;

		Vector3 scale = new Vector3(m_currentTopCredit.m_fontSize, m_currentTopCredit.m_fontSize, 1.0f);
		m_swooshTopText.transform.localScale = scale;
		m_swooshTopText.transform.localPosition = m_currentTopLabelPos;

		//Start opaque
		Color top = m_swooshTopText.color;
		top.a = 1.0f;
		m_swooshTopText.color = top;

		//bottom line of credit text
		m_currentBottomCredit = m_bottomLineOfCredit[m_currentCreditIndex];

		m_currentBotLabelPos = m_swooshBottomText.transform.localPosition;
		m_currentBotLabelPos.x = m_screenWidth;
		m_currentBotLabelPos.z = 0.0f;
		m_currentBotLabelPos.y = m_bottomLineOfCredit[m_currentCreditIndex].m_yPosition;
		m_destBotLabelPos = m_currentBotLabelPos;
		m_destBotLabelPos.x = m_bottomLineOfCredit[m_currentCreditIndex].m_xPosition;
		m_destBotLabelPos.z = 0.0f;
		m_destBotLabelPos.y = m_bottomLineOfCredit[m_currentCreditIndex].m_yPosition;


		m_swooshBottomObject.name = "SwooshBottomLabel";
		m_swooshBottomText.text = m_currentBottomCredit.m_creditText;
		m_swooshBottomText.font = m_uiFont;
		m_swooshBottomText.effectStyle = UILabel.Effect.Outline;

		scale = new Vector3(m_currentBottomCredit.m_fontSize, m_currentBottomCredit.m_fontSize, 1.0f);
		m_swooshBottomText.transform.localScale = scale;
		m_swooshBottomText.transform.localPosition = m_currentBotLabelPos;

		//Start opaque
		Color bot = m_swooshBottomText.color;
		bot.a = 1.0f;
		m_swooshBottomText.color = bot;
	}
}
