using UnityEngine;

public class Reset : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	public void ResetLevel () {
		// Reloading the scene restores every object, while PlayerPrefs keep the level number.
		Application.LoadLevel (Application.loadedLevel);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
