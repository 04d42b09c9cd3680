/*
 * Turns pages of avatar buttons. Init spawns a PageTurn prefab under this object and hooks its
 * start and complete callbacks, and AnimatePage passes a direction to it. On a backward turn,
 * clones of the label, progress bar and buttons slide away while the real ones are hidden. When a
 * turn completes, FillAvatarsCallback runs and the real components fade back in. Update turns a
 * quick horizontal swipe by one finger into SwipePageTurnCallback. Init must run before
 * AnimatePage, and avatarButtons must be set before any turn.
 */
using UnityEngine;
using Holoville.HOTween;
using System;

public class PageTurnManager : MonoBehaviour {
	
	public delegate void SwipePageTurnDelegate(FlipDirection flipDirection);
	/// <summary>
	/// Invoked without a null check when a swipe is recognised, so it needs a subscriber before the
	/// first swipe ends.
	/// </summary>
	public SwipePageTurnDelegate SwipePageTurnCallback;
	public delegate void FillAvatarsDelegate();
	public FillAvatarsDelegate FillAvatarsCallback;
	private AvatarSelectButton[] m_avatarButtons;
	public AvatarSelectButton[] avatarButtons { set { m_avatarButtons = value; } }
	public delegate void PageBackwardDelegate( );
	public PageBackwardDelegate PageBackwardCallback;

	public GameObject tempObjectContainer;
	public Material pageMaterial;
	public Texture2D pageTexture;
	public Camera photoCamera;
	
	public int tabPageCount;
	
	private float m_minSwipDistance;
	private float m_maxSwipeTime;
	
	private int resWidth;
    private int resHeight;
	
    private Color32[] clearPixelSource;
    private Vector2 uvCoord1;
    private Vector2 uvCoord2;
	
	private PageTurn pageTurnAsset;
	
	private FlipDirection m_flipDirection;
	public FlipDirection flipDirection { get { return m_flipDirection; } }
	
	private float m_dragTime;
	private Vector2 m_startDragPoint;
	/// <summary>
	/// Finger being tracked for a swipe, or -1 when none is; a second finger is ignored until this
	/// one ends or is cancelled.
	/// </summary>
	private int m_dragFingerID = -1;
	
	private UILabel m_pageLabel;
	private PageAchievementProgressBar m_progressBar;
	
	public void Init()
	{
		DontDestroyOnLoad(gameObject);
		
		GameObject pageTurnPrefab = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/PageTurn"));
		pageTurnPrefab.name = "PageTurn" + 0;
		pageTurnPrefab.transform.parent = transform;
		pageTurnPrefab.transform.localScale = Vector3.one;
		pageTurnPrefab.transform.localPosition = Vector3.zero;
		pageTurnAsset = pageTurnPrefab.GetComponent<PageTurn>();
		pageTurnAsset.PageTurnStartCallback = HandlePageTurnStart;
		pageTurnAsset.PageTurnCompleteCallback = HandlePageTurnComplete;
		
		pageTurnAsset.pageIndex = 0;
		pageTurnAsset.InitPosition();
		
		// On a 1000-pixel-wide screen a swipe must cover at least 300 pixels horizontally and end
		// within one second.
		m_minSwipDistance = Screen.width * 0.3f;
		m_maxSwipeTime = 1.0f;
	}
	
	public void AnimatePage(FlipDirection direction, UIGrid avatarGrid, UILabel pageLabel, PageAchievementProgressBar progressBar, System.Action callback)
	{
		// Kept for SetPageComponentAlphas, which the turn callbacks call later, so a turn has to
		// start through this method.
		m_pageLabel = pageLabel;
		m_progressBar = progressBar;
		
		if (direction == FlipDirection.BACKWARD)
		{
			CreateAndTweenTempObject(pageLabel.gameObject, tempObjectContainer.transform, 0);
			
			if(progressBar.gameObject.activeSelf)
			{
				CreateAndTweenTempObject(progressBar.gameObject, tempObjectContainer.transform, 0);
			}
			
			for(int i = 0; i < m_avatarButtons.Length; i++)
			{
				// Each button clone starts 0.01 seconds after the previous one, giving a staggered
				// slide.
				CreateAndTweenTempObject(m_avatarButtons[i].gameObject, tempObjectContainer.transform, i * 0.01f);
			}
		}
		
		pageTurnAsset.AnimatePage(direction, 0, callback);
	}
	
	private void HandlePageTurnStart(FlipDirection flipDirection)
	{
		m_flipDirection = flipDirection;
		
		if (flipDirection == FlipDirection.BACKWARD)
		{
			SetPageComponentAlphas(0, 0);
		}
	}
	
	/// <summary>
	/// A tweenTime of 0 or less sets alpha at once. Otherwise each avatar panel fades for tweenTime
	/// divided by the button count, 0.05 seconds after the previous one: with 0.9 seconds and 6
	/// buttons, each fade lasts 0.15 seconds and the last starts at 0.25.
	/// </summary>
	private void SetPageComponentAlphas(float alphaValue, float tweenTime)
	{
		for(int i = 0; i < m_avatarButtons.Length; i++)
		{
			UIPanel panel = m_avatarButtons[i].GetComponent<UIPanel>();
			
			if(tweenTime > 0)
			{
				TweenParms tp = new TweenParms()
							.Prop("alpha", alphaValue)
							.Ease(EaseType.Linear)
							.Delay(i * 0.05f);

				HOTween.To(panel, tweenTime/(float)m_avatarButtons.Length, tp);;
			}
			else
			{
				panel.alpha = alphaValue;
			}
		}
		
		if(tweenTime > 0)
		{
			HOTween.To(m_pageLabel, tweenTime, new TweenParms().Prop("alpha", alphaValue));
			
			if(m_progressBar.gameObject.activeSelf)
			{
				HOTween.To(m_progressBar.GetComponent<UIPanel>(), tweenTime, new TweenParms().Prop("alpha", 1));
			}
		}
		else
		{
			m_pageLabel.alpha = alphaValue;
			m_progressBar.GetComponent<UIPanel>().alpha = alphaValue;
		}
	}
	
	private void HandlePageTurnComplete(FlipDirection flipDirection)
	{
		if (flipDirection == FlipDirection.BACKWARD)
		{
			SetPageComponentAlphas(0, 0);
		}
		
		// After a backward turn this runs while the page is still hidden, and then the components
		// fade to full alpha over 0.9 seconds.
		FillAvatarsCallback();
		
		SetPageComponentAlphas(1, 0.9f);
			
	}
	
    private void CreateAndTweenTempObject(GameObject originalObject, Transform parent, float delay)
    {
        GameObject tempObject = Instantiate(originalObject) as GameObject;
        // The clone is offset 0.2 along negative z from the original. Its scale is copied as world
        // scale while it has no parent, and assigning the parent keeps its world transform.
        tempObject.transform.position = originalObject.transform.position + new Vector3(0, 0, -0.2f);
        tempObject.transform.localScale = originalObject.transform.lossyScale;
        tempObject.transform.parent = parent;
        
        TweenParms tp = new TweenParms()
                    .Prop("localPosition", tempObject.transform.localPosition - Vector3.right)
                    .Ease(EaseType.EaseInQuad)
                    .OnComplete(delegate()
                    {
                        Destroy(tempObject);
                    });
        
		// The clone eases one unit left in local space over 0.25 seconds, then destroys itself.
		HOTween.To (tempObject.transform, 0.25f, tp);
    }
	
	private void CalculateSwipe(Vector2 startPoint, Vector2 endPoint, float elapsedTime)
	{
		// A finger moving left gives a positive xDelta and FORWARD, and moving right gives
		// BACKWARD. Swipes that are too slow or too short return before the callback.
		float xDelta = (startPoint.x - endPoint.x);
		
		if(elapsedTime > m_maxSwipeTime || Mathf.Abs(xDelta) < m_minSwipDistance)
			return;
		
		FlipDirection directionForTurn = FlipDirection.FORWARD;
		if (xDelta < 0)
		{
			directionForTurn = FlipDirection.BACKWARD;
		}
		else if (xDelta > 0)
		{
			directionForTurn = FlipDirection.FORWARD;
		}
		
		SwipePageTurnCallback(directionForTurn);
	}
	
	void Update()
	{
		foreach(Touch touch in Input.touches)
		{
			// go through touches and see if we have a new touch we should use for swiping
			if(touch.phase == TouchPhase.Began && m_dragFingerID == -1)
			{
				m_dragTime = 0.0f;
				m_startDragPoint = touch.position;
				m_dragFingerID = touch.fingerId;
			}
			
			// check to see if the current drag is complete
			if(touch.phase == TouchPhase.Ended && m_dragFingerID == touch.fingerId)
			{
				CalculateSwipe(m_startDragPoint, touch.position, m_dragTime);
				
				m_dragFingerID = -1;
			}
			else if(touch.phase == TouchPhase.Canceled && m_dragFingerID == touch.fingerId)
			{
				m_dragFingerID = -1;
			}
		}
		
		// the timer isn't based on a specific touch, so just time it when a drag is in progress
		if(m_dragFingerID != -1)
		{
			// Counts from the frame the touch began, giving the elapsed time that CalculateSwipe
			// checks against m_maxSwipeTime.
			m_dragTime += Time.deltaTime;
		}
	}
}
