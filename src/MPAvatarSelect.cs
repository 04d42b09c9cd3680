using UnityEngine;
using System;

public class MPavatarSelect : MonoBehaviour {

	// Event that our manager object can observe.
	public event Action<string> MPAvtarClicked;

	//MPavatarSelect is being clicked if a manager object is observing report 
	//otherwise log to the console.
	void OnClick()
	{ 
		if (MPAvtarClicked!= null)
		{
				MPAvtarClicked(this.name);
		}
		else
			Debug.Log("Nothing Subscribed to ScreenClicked!");
	}

}
