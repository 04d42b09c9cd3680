/*
 * One piece of the breakable results board. Its child objects are bullet holes, hidden in Start
 * and shown one per hit in child order, and allHolesVisible turns true once every hole shows.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultPanelPiece : MonoBehaviour {

    public bool isBreakable = false;
    public bool allHolesVisible { get; set; }
    private List<GameObject> m_holes;

    private void Start()
    {
        m_holes = new List<GameObject>();
        for (var i = 0; i < transform.childCount; i++)
        {
            m_holes.Add(transform.GetChild(i).gameObject);
            m_holes[i].SetActive(false);
        }
    }

    private void Update()
    {
        // Below -2.5 on local y the rigidbody is made kinematic, so a detached piece stops
        // falling.
        if ((transform.localPosition.y < -2.5f) && rigidbody != null)
        {
            rigidbody.isKinematic = true;
        }
    }

    public void ActivateHole(Transform particleTransform)
    {
        var visibleHoleCount = 0;
        foreach (var hole in m_holes)
        {
            visibleHoleCount += hole.activeSelf ? 1 : 0;
            if (!hole.activeSelf)
            {
                visibleHoleCount++;
                hole.SetActive(true);

                particleTransform.position = hole.transform.position;
                break;
            }
        }
        // The count is the holes already active plus the one just shown, e.g. a first hit on three
        // holes gives 1 of 3. A piece with no child holes reports true at once.
        allHolesVisible = (visibleHoleCount == m_holes.Count);
    }

    public void EnableBulletHoles(bool enable)
    {
        foreach (var hole in m_holes)
        {
            hole.SetActive(enable);
        }
    }
}
