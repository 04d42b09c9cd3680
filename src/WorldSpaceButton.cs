/*
 * When a mouse press on this object's collider is released, raises Click with this GameObject and
 * then fires OnClick on every AudioEvent component on it.
 */
using UnityEngine;

public class WorldSpaceButton : MonoBehaviour
{
	public delegate void OnWorldObjectClick( GameObject sender );
	public event OnWorldObjectClick Click;

	void OnMouseUp()
	{
		if( Click != null )
		{
			Click( gameObject );
		}

		BellesWar.AudioEvent[] audioEvents = gameObject.GetComponents<BellesWar.AudioEvent>();
		if ( audioEvents != null && audioEvents.Length > 0 ) {
			foreach( BellesWar.AudioEvent audioEvent in audioEvents ) {
				audioEvent.OnClick();
			}
		}
	}
}
