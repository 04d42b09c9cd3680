/*
 * Logs state-machine errors and keeps a rolling list of the most recent state messages for an
 * on-screen debug overlay.
 */
using UnityEngine;
using System.Collections;

public class StateError
{
    string m_errorString;
    string m_errorState;

	// Use this for initialization
	public StateError(CentralInterface interfaces, 
                      string errorString, string errorState)
	{
		m_errorString = errorString;
		m_errorState = errorState;
		
		Debug.LogError("################# STATE ERROR ################");
		Debug.LogError(m_errorString + ":" + m_errorState);
	}

    static ArrayList s_stateText = new ArrayList();

    public static void SetStateText(string text)
    {
        // Caps the history at 14 entries by dropping the oldest before adding, so a 15th call
        // leaves messages 2 through 15.
        if (s_stateText.Count >= 14)
        {
            s_stateText.RemoveAt(0);
        }

        s_stateText.Add(text);

        Debug.Log( text );
    }

    public void RunGui()
    {
    }

    public static void RunGuiOverlay()
    {
        // GUI.skin is shared by all immediate-mode drawing, so alignment and font size are saved
        // here and restored after the loop; like other GUI calls this only works during OnGUI.
        TextAnchor alignmentSave = GUI.skin.label.alignment;
        int savedFontSize = GUI.skin.label.fontSize;
        
        GUI.skin.label.alignment = TextAnchor.MiddleLeft;

        for (int i = 0; i < s_stateText.Count; i++)
        {
            GUI.Label(UserInput.MakeRect((-10.0f + 1.0f) * 1.0f, 
                                         (-5.5f + (float)i * 1.0f), 18, 1.0f), 
                                         s_stateText[i] as string);
        }

        GUI.skin.label.fontSize = savedFontSize;

        GUI.skin.label.alignment = alignmentSave;
    }

	public void RunUpdate(float deltaTime)
	{
    }
}
