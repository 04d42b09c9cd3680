using UnityEngine;

public class UserInput : MonoBehaviour {

	public const float TOTAL_Y = 10f; // bottom=-5..top=5
	
	// screen dims (dynamically set)
	static float m_btnCX;
	static float m_btnCY;
	
	// general multiplication factor
	static float m_btnW;
	static float m_btnH;

	void Start() {
		// Do one-time stuff to compute coordinates
		m_btnCX = Screen.width / 2.0f;
		m_btnCY = Screen.height / 2.0f;
		
		// precompute factors 
		m_btnW = Screen.width*0.05f;
		m_btnH = Screen.width*0.05f;
	}
	
	public static Rect MakeRect(float x, float y, float w, float h) {
		// x,y is corner of button
		float x1 = m_btnCX+m_btnW*x;
		float y1 = m_btnCY+m_btnH*y;

		float w1 = m_btnW*w;
		float h1 = m_btnH*h;
		
		return new Rect(x1,y1,w1,h1);
	}
	
	public static Rect MakeCenterRect(float x, float y, float w, float h) {
		// x,y are centered at the button
		float x1 = m_btnCX+m_btnW*x-m_btnW*w/2.0f;
		float y1 = m_btnCY+m_btnH*y-m_btnH*h/2.0f;
		
		float w1 = m_btnW*w;
		float h1 = m_btnH*h;
		
		return new Rect(x1,y1,w1,h1);
	}
}
