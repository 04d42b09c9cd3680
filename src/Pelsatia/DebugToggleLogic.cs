/*
 * Sets up and shows the KGF debug logger and console, using static state shared by all methods.
 * InitializeDebug finds the "KgfDebug" object. In a debug build with both components present, it
 * keeps the object across scene loads with both panels hidden; otherwise it deactivates the object
 * and clears the component references. SetupDebugScene and SetDebugVisibility do nothing unless
 * those references are set, so InitializeDebug must run first. SetupDebugScene places a
 * DebugToggle prefab instance under the scene's UI bottom-left anchor, and OnClick shows both
 * panels.
 */
using UnityEngine;

namespace Pelsatia {
  /// <summary>
  /// Manages toggling the debug menus (currently for NGUI)
  /// </summary>
  public class DebugToggleLogic : MonoBehaviour
  {
    static KGFDebugGUI s_kgfDebugGui = null;
    static KGFConsole  s_kgfConsole = null;
    static GameObject  s_debugToggleObject = null;

    static GameObject s_kgfDebugObject = null;

    /// <summary>
    /// Enable the debug display and handle if the debug prefab not available
    /// </summary>
    public static void InitializeDebug()
    {
      // Once found, the object stays cached even after being deactivated, so later calls neither
      // search again nor re-enable it. If it is not found, the next call searches again.
      if (s_kgfDebugObject == null)
      {
        s_kgfDebugObject = GameObject.Find("KgfDebug");
        if (s_kgfDebugObject != null)
        {
          s_kgfDebugGui = s_kgfDebugObject.GetComponent<KGFDebugGUI>();
          s_kgfConsole  = s_kgfDebugObject.GetComponent<KGFConsole>();
          if (Debug.isDebugBuild && s_kgfDebugGui != null && s_kgfConsole != null)
          {
            Debug.Log( "Debug display enabled" );
            s_kgfDebugObject.SetActive(true);
            // Unity destroys scene objects on load by default, which would leave the static
            // references pointing at a destroyed object.
            DontDestroyOnLoad( s_kgfDebugObject );

            // Both panels start hidden until SetDebugVisibility(true) reveals them.
            s_kgfDebugGui.itsDataModuleGUILogger.itsVisible = false;
            s_kgfConsole.itsDataModuleConsole.itsVisible    = false;
          }
          else if (s_kgfDebugObject != null)
          {
            Debug.LogWarning( "Disabling debug display" );
            s_kgfDebugObject.SetActive(false);
            s_kgfDebugGui = null;
            s_kgfConsole  = null;
          }
        }
        else if (Debug.isDebugBuild)
        {
          Debug.LogWarning( "Debug scene object missing" );
        }
      }
    }

    /// <summary>
    /// Called once per scene to add debug UI
    /// </summary>
    public static void SetupDebugScene()
    {
      if (Debug.isDebugBuild && s_kgfDebugGui != null && s_kgfConsole != null)
      {
        // Walks "UI Root (2D)", then "Camera", then "BottomLeftAnchor" by name. A missing step
        // logs a warning naming it, leaves uiTargetObject null, and also triggers the
        // missing-anchor warning below.
        GameObject uiRoot = GameObject.Find("UI Root (2D)");
        GameObject uiTargetObject = null;

        if (uiRoot != null)
        {
          Transform cameraTrans = uiRoot.transform.Find("Camera");
          if (cameraTrans != null)
          {
            Transform anchorTrans = cameraTrans.transform.Find("BottomLeftAnchor");
            if (anchorTrans != null)
            {
              uiTargetObject = anchorTrans.gameObject;
            }
            else
            {
              Debug.LogWarning( "DebugToggle missing scene BottomLeftAnchor transform" );
            }
          }
          else
          {
            Debug.LogWarning( "DebugToggle missing scene Camera transform" );
          }
        }
        else
        {
          Debug.LogWarning( "DebugToggle missing scene UI Root (2D)" );
        }

        if (uiTargetObject != null)
        {
          try
          {
            // The same static first holds the loaded prefab asset and is then replaced by its
            // instantiated child. SetDebugVisibility therefore activates the scene instance.
            s_debugToggleObject = Resources.Load("Debug/Prefabs/DebugToggle") as GameObject;
            if (s_debugToggleObject != null)
            {
              GameObject debugToggle = NGUITools.AddChild(uiTargetObject, s_debugToggleObject);
              s_debugToggleObject = debugToggle;
              NGUITools.SetActive(s_debugToggleObject, true);
              Debug.Log( "DebugToggle added" );
            }
            else
            {
              Debug.LogWarning( "DebugToggle prefab missing" );
            }
          }
          catch (UnityException e)
          {
            Debug.LogError( "DebugToggle setup exception: " + e.Message );
          }
        }
        else
        {
          Debug.LogWarning( "DebugToggle missing scene BottomLeftAnchor" );
        }
      }
    }

    public static void SetDebugVisibility(bool visible)
    {
      // All four references must be set, so until SetupDebugScene has added the toggle this call
      // does nothing.
      if (Debug.isDebugBuild && s_kgfDebugGui != null && s_kgfConsole !=  null && s_debugToggleObject != null)
      {
        s_kgfDebugGui.itsDataModuleGUILogger.itsVisible = visible;
        s_kgfConsole.itsDataModuleConsole.itsVisible    = visible;

        // Only the panels follow the visible argument; the toggle object is set active in both
        // cases.
        NGUITools.SetActive(s_debugToggleObject, true);
      }
    }

    private void OnClick()
    {
      SetDebugVisibility(true);
    }

  }

}
