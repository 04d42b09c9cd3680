/*
 * Tests SWF animations. Start sets an orthographic camera size per platform, fills the popup with
 * the GameSwfAnims names for values 0 to 33, restores the previous selection from a text resource,
 * and hands the SWF manager to the audio manager with music off. OnPlaySwf and OnStopSwf start and
 * stop the selected clip. Update keeps the camera size, shows the current frame, and stops the
 * clip once it has finished.
 */
using UnityEngine;
using BellesWar;

public class SwfTestController : MonoBehaviour {
	
	int m_screenHeight;
	int m_screenWidth;
	float m_ortographicSize;
	
	GameObject m_uniSWFManagerObject;
	GameObject m_audioManagerObject;
	
	UniSwfManager m_uniSwfManager;
	AudioManager m_AudioManager;
	
	GameObject m_popUpListObject;
	UIPopupList m_popUpList;
	GameSwfAnims m_currentSwfIndex = GameSwfAnims.NONE;
	
	GameObject m_uiLabelObject;
	UILabel m_uiLabel;
	
	bool m_startedAnimation = false;
	
	// Use this for initialization
	void Start () {
	
		m_screenHeight = Screen.currentResolution.height;
		m_screenWidth = Screen.currentResolution.width;
	
		switch(Application.platform)
		{
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.WindowsEditor:
			{
				m_ortographicSize = 512;
			}
			break;
			
			case RuntimePlatform.OSXWebPlayer:
			case RuntimePlatform.WindowsWebPlayer:
			{
				m_ortographicSize = 512;
			}
			break;
			
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.LinuxPlayer:
			{
				m_ortographicSize = 606;
			}
			break;
			
			case RuntimePlatform.IPhonePlayer:
			{
				// On iPhone only a 640x1136 resolution gets 606; every other iPhone size uses 512.
				if(m_screenWidth == 640 && m_screenHeight == 1136)
				{
	            	m_ortographicSize = 606;
				}
				else
				{
					m_ortographicSize = 512;
				}
			}
			break;
			
			default:
				m_ortographicSize = 512;
			break;
			
		}
				
   		// Holds the name selected in the previous run, as written by OnSelectionChange.
   		TextAsset textAsset = (TextAsset)Resources.Load("Text/SwfTest") as TextAsset;

		m_uniSWFManagerObject = GameObject.Find("UniSwfManager");
		m_uniSwfManager = m_uniSWFManagerObject.GetComponent<UniSwfManager>();
		
		m_audioManagerObject = GameObject.Find("AudioManager");
		m_AudioManager = m_audioManagerObject.GetComponent<AudioManager>();
		
		m_popUpListObject = GameObject.Find("PopupList");
		m_popUpList = m_popUpListObject.GetComponent<UIPopupList>();
		
		m_popUpList.items.Clear();
		
		// generate the initial intro
		for ( int i = 0; i < 34; ++i )
		{
			// Each entry is the enum name of its index, so an item's position in the list equals
			// its GameSwfAnims value, which OnSelectionChange relies on.
			string swfNameAndType = ((GameSwfAnims)i).ToString();
			m_popUpList.items.Add(swfNameAndType);
		}
		
		m_uiLabelObject = GameObject.Find("CurrentFrameLabel");
		m_uiLabel = m_uiLabelObject.GetComponent<UILabel>();
		
		// Restoring the saved selection also rewrites the same file with it.
		OnSelectionChange(textAsset.ToString());
		
		m_AudioManager.InitUniSwfManager(m_uniSwfManager);
		
		m_AudioManager.enableMusic = false;
	}
	
    public int screenWidth
    {
        get
        {
            return m_screenWidth;
        }
    }
	
    public int screenHeight
    {
        get
        {
            return m_screenHeight;
        }
    }
    //
    //---------------------------------------------------------------------
    // Handle any shutdown stuff here.
    //
    void OnDestroy()
    {
        Shutdown();
    }
    //
    //---------------------------------------------------------------------
    // Handle any shutdown stuff here.
    //
    public void Shutdown()
    {
    }
	
    void OnGUI()
    {
		RunGui();
    }

    public virtual void RunGui()
    {
    }
	
	// Update is called once per frame
	void Update () {
		
		// validate the ortographic size
		if ( Camera.main.orthographicSize != m_ortographicSize )
		{
			// Reapplied every frame, so any other change to the main camera's size is undone on
			// the next Update.
			Camera.main.orthographicSize = m_ortographicSize;
		}
		
		if ( m_currentSwfIndex != GameSwfAnims.NONE && m_startedAnimation )
		{
			m_uiLabel.text = "Current Frame: " + m_uniSwfManager.GetCurrentFrame(m_currentSwfIndex);
		
			bool isPlaying = m_uniSwfManager.IsMovieClipPlaying(m_currentSwfIndex);
			// A frame above 1 separates a finished clip from one that has not advanced yet; only a
			// stopped clip past frame 1 is stopped and hidden.
			bool currentFrameIsBiggerThanDefault = m_uniSwfManager.GetCurrentFrame(m_currentSwfIndex) > 1 ;
			
			if (isPlaying == false && currentFrameIsBiggerThanDefault)
			{
				OnStopSwf();
			}
		}
	}
	
	public void OnSelectionChange(string item)
	{
		Debug.Log("New Selection: " + item);
		int currentIndex = -1;
		// The index is the item's position in the list, counted up to the first match.
		foreach(string itemName in m_popUpList.items)
		{
			currentIndex++;
			if (item == itemName)
			{
				break;
			}
		}
		
		if (currentIndex > -1)
		{
			m_currentSwfIndex = (GameSwfAnims)currentIndex;
			Debug.Log("OnSelectionChange: " + m_currentSwfIndex.ToString());
			// Saves the selection under the project's Resources folder so that Start loads it on
			// the next run.
			System.IO.File.WriteAllText(Application.dataPath + "/Resources/Text/SwfTest.txt", item);
		}
		else
		{
    		Debug.LogError("No matching swf!");
		}
	}
	
	public void OnPlaySwf()
	{
		// The SWF object is activated before its clip plays, and OnStopSwf reverses this order.
		m_uniSwfManager.SetSwfObjectActive(m_currentSwfIndex, true);
		m_uniSwfManager.PlayMovieClip(m_currentSwfIndex, true);
		m_startedAnimation = true;
	}
	
	public void OnStopSwf()
	{
		// Clearing the flag first stops Update from polling this clip again.
		m_startedAnimation = false;
		m_uniSwfManager.StopMovieClip(m_currentSwfIndex);
		m_uniSwfManager.SetSwfObjectActive(m_currentSwfIndex, false);
	}
	
}
