/*
 * Breaks the results board apart. StartSequence hangs the board on a hinge and requests a
 * screenshot of the UI between two marker transforms. When the screenshot arrives it is pasted
 * into a copy of the reference texture and put on every piece, and the live UI panel is hidden. A
 * coroutine then shoots holes into the pieces until all are full, detaching breakable ones, and
 * fires BreakSequenceComplete. Cleanup hides the holes and restores the saved poses and the first
 * piece's texture so the sequence can run again.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using BellesWar;

public class ResultScreenPanelBreaker : MonoBehaviour {

    /// <summary>
    /// Static so other code can show or hide holes; only pieces with every hole visible respond,
    /// and only between StartSequence and Cleanup.
    /// </summary>
    public static Action<bool> ToggleBulletHoles;
    public Action BreakSequenceComplete;

    public Transform screenCapStart;
    public Transform screenCapEnd;

    public Texture2D referenceTexture;
    public GameObject panelParent;
    public List<ResultPanelPiece> panelPieces;
    public ParticleSystem woodChips;
    
    /// <summary>
    /// Each piece's local pose, captured in Start, lets Cleanup put detached pieces back under
    /// panelParent.
    /// </summary>
    private Dictionary<GameObject, Vector3> m_panelPositions;
    private Dictionary<GameObject, Quaternion> m_panelRotations;
    private Texture2D m_initialTexture;
    private Texture2D m_mergeTexture;

    public UIPanel uiPanel;
    private ScreenshotCamera m_uiCamera;

    private void Start()
    {
        m_uiCamera = GameObject.Find("Camera").GetComponent<ScreenshotCamera>();
        m_panelPositions = new Dictionary<GameObject, Vector3>();
        m_panelRotations = new Dictionary<GameObject, Quaternion>();
        // Taken from the first piece only, so Cleanup gives every piece this same texture back.
        m_initialTexture = panelPieces[0].gameObject.renderer.material.GetTexture("_MainTex") as Texture2D;
        foreach (var piece in panelPieces)
        {
            m_panelPositions.Add(piece.gameObject, piece.transform.localPosition);
            m_panelRotations.Add(piece.gameObject, piece.transform.localRotation);
        }
    }

    private void Update()
    {

    }

    public void Cleanup()
    {
        ToggleBulletHoles -= HandleToggleBulletHoles;
        panelParent.rigidbody.angularVelocity = Vector3.zero;
        panelParent.rigidbody.velocity = Vector3.zero;
        panelParent.rigidbody.isKinematic = true;
        Destroy(panelParent.hingeJoint);
        Destroy(m_mergeTexture);
        foreach (var piece in panelPieces)
        {
            Destroy(piece.rigidbody);
            piece.EnableBulletHoles(false);
            piece.allHolesVisible = false;
            piece.gameObject.renderer.material.SetTexture("_MainTex", m_initialTexture);
            piece.transform.parent = panelParent.transform;
            piece.transform.localPosition = m_panelPositions[piece.gameObject];
            piece.transform.localRotation = m_panelRotations[piece.gameObject];
        }
    }

    public void StartSequence()
    {
        ToggleBulletHoles += HandleToggleBulletHoles;
        var hj = panelParent.AddComponent<HingeJoint>();
        // With the hinge anchored 0.61 up the parent's local y and kinematic turned off, the board
        // swings from the impulses applied later.
        hj.anchor = new Vector3(0.0f, 0.61f, 0.0f);
        hj.autoConfigureConnectedAnchor = true;
        panelParent.rigidbody.isKinematic = false;
        ScreenCap();
    }

    private void ScreenCap()
    {
        // Subscribes before requesting the shot so the callback is not missed; the handler
        // unsubscribes, so each request is handled once.
        m_uiCamera.ScreenshotReady += HandleScreenShotReady;
        var screenToWorldStart = m_uiCamera.camera.WorldToScreenPoint(screenCapStart.position);
        var screenToWorldEnd = m_uiCamera.camera.WorldToScreenPoint(screenCapEnd.position);
        m_uiCamera.TakeScreenshot(screenToWorldStart.x, screenToWorldStart.y, screenToWorldEnd.x, screenToWorldEnd.y);
    }

    private void HandleScreenShotReady(Texture2D screenshot)
    {
        m_uiCamera.ScreenshotReady -= HandleScreenShotReady;
        // After TextureScale.Point is given 150 by 295, the screenshot is written at offset 15,17
        // using its own size. referenceTexture must therefore be readable and large enough to hold
        // that block at that offset, or SetPixels fails.
        TextureScale.Point(screenshot, 150, 295);
        m_mergeTexture = new Texture2D(referenceTexture.width, referenceTexture.height, TextureFormat.ARGB32, false);
        m_mergeTexture.SetPixels(referenceTexture.GetPixels());
        m_mergeTexture.SetPixels(15, 17, screenshot.width, screenshot.height, screenshot.GetPixels());
        m_mergeTexture.Apply();

        foreach (var piece in panelPieces)
        {
            piece.gameObject.renderer.material.SetTexture("_MainTex", m_mergeTexture);
        }
        NGUITools.SetActive(uiPanel.gameObject, false);

        // A forward impulse starts the swing before the shooting coroutine begins.
        panelParent.rigidbody.AddForce(Vector3.forward, ForceMode.Impulse);
        StartCoroutine(BreakSequence());

    }

    private IEnumerator BreakSequence()
    {
        // brokenPieces counts full pieces in this pass only. A pass that ends short starts a new
        // coroutine, so shooting continues until every piece is full.
        var brokenPieces = 0;
        for (var i = 0; i < panelPieces.Count; i++)
        {
            var piece = panelPieces[i];
            if (piece.allHolesVisible)
            {
                brokenPieces++;
                continue;
            }

            piece.ActivateHole(woodChips.transform);

            AudioManager.instance.Play(AudioClipGroupName.SFX_GUN_USE_MISC);
            woodChips.Emit(10);
            // Even-indexed pieces push the board right and odd ones left, so successive hits rock
            // it back and forth.
            var direction = (i % 2 == 0) ? Vector3.right : -Vector3.right;
            panelParent.rigidbody.AddForce(direction * .15f, ForceMode.Impulse);

            if (piece.allHolesVisible)
            {
                brokenPieces++;
                if (piece.isBreakable)
                {
                    BreakPiece(piece);
                }
            }
            // When the last piece fills, the board gets a final forward push and the pass ends
            // without the usual wait.
            if (brokenPieces == panelPieces.Count)
            {
                panelParent.rigidbody.AddForce(Vector3.forward, ForceMode.Impulse);
                break;
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.35f, 0.5f)); // Part of the polish - make it appear more random
        }
        if (brokenPieces != panelPieces.Count)
        {
            StartCoroutine(BreakSequence());
        }
        else
        {
            if (BreakSequenceComplete != null)
            {
                BreakSequenceComplete();
            }
            yield return null;        
        }
    }

    /// <summary>
    /// Unparents the piece and gives it its own rigidbody so it falls and spins free;
    /// ResultPanelPiece.Update freezes it once it drops below -2.5.
    /// </summary>
    private void BreakPiece(ResultPanelPiece piece)
    {
        piece.gameObject.transform.parent = null;
        piece.gameObject.AddComponent<Rigidbody>();
        piece.rigidbody.AddForce(Vector3.up, ForceMode.Impulse);
        piece.rigidbody.AddTorque(Vector3.forward * 250f, ForceMode.Impulse);
    }

    private void HandleToggleBulletHoles(bool enable)
    {
        foreach (var piece in panelPieces)
        {
            if (piece.allHolesVisible)
            {
                piece.EnableBulletHoles(enable);
            }
        }
    }

}
