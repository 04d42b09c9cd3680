/*
 * Builds a scrolling list of friends' posses that the player can still join. Initialize and
 * Activate ask PosseManager for the data, and the callback goes to Setup. Setup clears the rows,
 * sorts the posses by name and skips the full ones. For each remaining posse it adds a clickable
 * title row, then one row per friend member. Clicking a title row records the posse name on
 * PosseManager and pushes the join confirmation popup. posseRowItems holds every row created, so
 * ClearList can destroy them all on refresh and on Deactivate.
 */
using UnityEngine;
using Pelsatia;
using AppMonoManager = Pelsatia.PanelManager;
using BellesWar;
using System.Collections.Generic;

public class PosseListPanelLogic : PanelLogicBase
{   
     #region Constants

    private const int MAX_ITEMS_BEFORE_SCROLL = 1;
    private const string TITLE_ITEM_PATH      = "PosseRowItemA";
    private const string FRIEND_ITEM_PATH     = "PosseRowItemB";
    private const string FINAL_ITEM_NAME      = "PosseRowItem({0})";
    
    private const string CONNECTION_ERROR_TITLE   = "Network Error";
    private const string CONNECTION_ERROR_MESSAGE = "Check your connection and try again.";
    
    #endregion
    public GameObject m_scrollView;
    public GameObject m_grid;    
    
    [SerializeField]
    private UILabel m_possesUnavailableLabel;
    
    [SerializeField]
    private GameObject m_paperBg;
    
    /// <summary>
    /// Attached in Initialize and passed by ref to Detach in Uninitialize, using the same path and
    /// side both times.
    /// </summary>
    GameObject m_backButtonPanel;
    
    [SerializeField]
    private UIDraggablePanel m_dragPanel;
    
    private GamepadUiController m_gamepadUiController;
    private SpringPanel m_springPanel;
    
	/// <summary>
	/// Holds every title and member row instantiated by Setup, so that ClearList can destroy all of
	/// them.
	/// </summary>
	private List<GameObject> posseRowItems = new List<GameObject>();
    
    #region Properties

    public static string prefabPath
    {
        get
        {
            return "Posse/PosseListPanel";
        }
    }

    #endregion
    
    #region PanelLogicBase

    public override void Initialize()
    {    
        m_backButtonPanel  = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
        
        // The loading popup stays up until Setup reaches DestroyCurrentPopup at its end. The
        // early-return paths show their own error popup instead.
        AppMonoManager.instance.ShowNormalPopup("Please Wait", "Loading Posses");
        
        PosseManager.instance.GetFriendsPosseData((data) =>Setup(data), false);
    }

    public override void Activate(PanelActivation reason)
    {
        // A reactivated panel fetches the data again and rebuilds the rows. Setup clears the old
        // rows first, so they are not duplicated.
        if (reason == PanelActivation.REACTIVATE)
        {
            PosseManager.instance.GetFriendsPosseData((data) => Setup(data), false);
        }
    }
    
    private void Setup(List<PosseManager.PosseData> posseDataList)
    {
        // Cleared before any branch, so a failed or empty fetch also leaves no stale rows.
        ClearList();
        
        if (!AccountManager.isAccountAvailable)
        {
            AppMonoManager.instance.ShowNormalPopup(CONNECTION_ERROR_TITLE, CONNECTION_ERROR_MESSAGE, PopupButtonType.OK, (button) =>
            {
                // Accepting the error leaves this panel and goes back.
                AppMonoManager.instance.Back();
            });
            
            Debug.LogError("Not connected to Hydra; will not get posse.");
            
            return;
        }
        else
        {
            // A null list and an empty list are treated alike.
            bool posseDataLoaded = posseDataList != null && posseDataList.Count > 0;
            
            // handle empty posse data being returned by creating a new popup
            if (!posseDataLoaded)
            {
                AppMonoManager.instance.ShowNormalPopup("No Friend Posse:", "You can only join open Posses that your Friends belong to.", PopupButtonType.OK, (button) =>
			    { 
                    AppMonoManager.instance.Back();
                });
                
                return;
            }


            int acceptablePosseCount = 0;

            // Posses with a null name sort first, then the rest by string CompareTo. For example,
            // null, "Bravo", "Alpha" becomes null, "Alpha", "Bravo".
            posseDataList.Sort((x,y)=>
            {
                if (x.name == null && y.name == null) return 0;
                if(x.name == null) return -1;
                if(y.name == null) return 1;
                
                return x.name.CompareTo(y.name);
            });

            foreach(PosseManager.PosseData posse in  posseDataList)
            {	
                // Full posses cannot be joined, so a posse whose member count has reached
                // MAX_MEMBERS gets no rows at all.
                if(posse.members.Count >= PosseManager.MAX_MEMBERS){
                    continue;
                }
                acceptablePosseCount++;

                GameObject newTitleObj = Instantiate(Resources.Load(TITLE_ITEM_PATH)) as GameObject;
                // The title row and its member rows all get the same name, built from the posse
                // name.
                newTitleObj.name = string.Format(FINAL_ITEM_NAME, posse.name);
                
                PosseTitleRowItem titleRow = newTitleObj.GetComponent<PosseTitleRowItem>();
                titleRow.Initialize(posse.name, posse.win.ToString(), posse.tie.ToString(),posse.loss.ToString(), m_grid);
                posseRowItems.Add(titleRow.gameObject);
                
                // The grid is repositioned after each row is added, and once more after the loop.
                m_grid.GetComponent<UIGrid>().Reposition();

                // Only title rows get the click handler, so member rows do not start a join.
                UIEventListener.Get(newTitleObj).onClick = OnClick;
                
                PosseManager.MemberData[] friends = posse.GetFriendMembers();
                
                for (int i = 0; i <= friends.Length - 1; i++)
                {
                    PosseManager.MemberData friend = friends[i];
                    GameObject newMemberObj = Instantiate(Resources.Load(FRIEND_ITEM_PATH)) as GameObject;
                    newMemberObj.name = string.Format(FINAL_ITEM_NAME, posse.name);

                    PosseMemberRowItem posseRow = newMemberObj.GetComponent<PosseMemberRowItem>();
                    posseRow.Initialize(friend.name, m_grid);
                    posseRowItems.Add(posseRow.gameObject);
                    m_grid.GetComponent<UIGrid>().Reposition();
                }
            }

            // The unavailable label is shown when every posse was skipped as full, so no row was
            // added.
            NGUITools.SetActive(m_possesUnavailableLabel.gameObject, posseDataList.Count <= 0 || acceptablePosseCount <= 0);
            
            if(m_grid != null)
            {
                m_grid.GetComponent<UIGrid>().Reposition();    
            }
        }

        if (m_scrollView == null)
        {
            Debug.LogError("scroll view not assigned");
        }
        
        if (m_grid == null)
        {
            Debug.LogError("grid not assigned");
        }
        
        AppMonoManager.instance.DestroyCurrentPopup();
    }

    // Update is called once per frame
    private void Update()
    {
        
    }
    
	public void OnClick(GameObject sender)
	{
        // Ignores any sender that has no title-row component.
        PosseTitleRowItem rowItem = sender.GetComponent<PosseTitleRowItem>();

        if(rowItem == null)
		{
			return;
		}
        
        string posseName = rowItem.titleName;
        
        // The name is left on PosseManager for the confirmation popup pushed next.
        PosseManager.joinPosseName = posseName;
        AppMonoManager.instance.Push("Posse/PosseJoinConfirmationPopup", UIAnchor.Side.Center, true);


	}

    public override void Deactivate(PanelDeactivation reason)
    {
        ClearList();
    }

    private void ClearList()
    {
        // Delete all list items.
        for (int i = 0; i < posseRowItems.Count; ++i)
        {
            // Each row is taken off its parent transform before DestroyImmediate removes it at
            // once. Clear then empties the list, so the next Setup starts from nothing.
            posseRowItems[i].gameObject.transform.parent = null;
            
            DestroyImmediate(posseRowItems[i].gameObject);
        }
        
        posseRowItems.Clear();
    }

    public override void Uninitialize()
    {
    	Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
        
    }

    public override void SetLayout(AspectRatio aspect)
    {
        // Landscape turns the paper background 90 degrees and scales it to 706 by 912. Any other
        // orientation resets the rotation to 0 and scales it to 543 by 700.
        switch (aspect.GetOrientation())
        {
        case AspectRatio.LANDSCAPE:
            m_paperBg.Rotate(90);
            m_paperBg.Scale(706, 912);
            break;

        default:
            m_paperBg.Rotate(0);
            m_paperBg.Scale(543, 700);
            break;
        }
    }
    #endregion
}
