/*
 * Fills one posse row with the posse name, its wins, ties and losses, and up to two member names.
 * Initialize first parents the row under the given grid object and hides both member slots. It
 * then turns on only as many slots as there are members to show. A null posse leaves the row
 * attached with both slots hidden and its labels unchanged.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class PosseListRowItem : MonoBehaviour
{
    private const string STATUS_LABEL_FORMAT = "Wins:{0} Ties:{1} Losses:{2}";
    
    private PosseManager.PosseData m_posseData;
    
    [SerializeField]
    private UILabel m_posseNameLabel;
    
    [SerializeField]
    private UILabel m_posseStatusLabel;
    
    [SerializeField]
    private GameObject m_firstMember;
    
    [SerializeField]
    private UILabel m_firstMemberLabel;
    
    [SerializeField]
    private GameObject m_secondMember;
    
    [SerializeField]
    private UILabel m_secondMemberLabel;
    
    public void Initialize(PosseManager.PosseData posseData, GameObject parent)
    {
        AttachToGrid(parent);
        NGUITools.SetActive(m_firstMember, false);
        NGUITools.SetActive(m_secondMember, false);
        
        if (posseData != null)
        {   
            m_posseData = posseData;

            m_posseNameLabel.text       = m_posseData.name;
            m_posseStatusLabel.text     = string.Format(STATUS_LABEL_FORMAT, m_posseData.win, m_posseData.tie, m_posseData.loss);
            
            
            if (m_posseData.members.Count > 0)
            {
                // At most two members are shown. With 5 members, numMembers is 2 and both slots
                // are filled. With 1 member, only the first slot is turned on.
                int numMembers = Mathf.Clamp(m_posseData.members.Count, 0, 2);
                
                for (int j = 0; j < numMembers; ++j)
                {
                    string memberName = m_posseData.members[j].name;
                    
                    UILabel memberLabelRef;
                    GameObject memberRef;
                    
                    
                    // Index 0 fills the first slot and index 1 the second. The clamp means no
                    // other index occurs.
                    if (j == 0)
                    {
                        memberLabelRef = m_firstMemberLabel;
                        memberRef = m_firstMember;
                    }
                    else
                    {
                        memberLabelRef = m_secondMemberLabel;
                        memberRef = m_secondMember;
                    }
                    
                    
                    NGUITools.SetActive(memberRef, true);
                    
                    memberLabelRef.text = memberName;
                }
            }
            else
            {
                // An empty member list leaves both slots hidden, as set at the top.
                Debug.Log("Invalid posse, count of members is less than or equal to zero");
            }
        }
    }
    
    // Attach the row if possible
    public void AttachToGrid(GameObject parent)
    {
        // A null parent puts the row at the scene root. Resetting local position, rotation and
        // scale makes the row sit at its parent's origin at unit size.
        gameObject.transform.parent        = parent != null ? parent.transform : null;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale    = Vector3.one;
    }
}
