using UnityEngine;

public class LoadLevel : MonoBehaviour {
	public Transform Levels;
	public Manager1 manager;
	// Use this for initialization
	void Start () {
		// The last sibling draws over the other UI under the same parent.
		transform.SetAsLastSibling ();
	}
	public void LoadNextLevel(){
		Application.LoadLevel (Application.loadedLevel + 1);
	}
	/// <summary>
	/// Shows only the level matching the saved number, then hides this overlay.
	/// </summary>
	public void FadeOut(){
		foreach (Transform Level in Levels) {
			if(Level.name == PlayerPrefs.GetInt("LevelNumber").ToString())
			{Level.gameObject.SetActive(true);}
		}
		gameObject.SetActive (false);
	}
	// Update is called once per frame
	void Update () {
	
	}
}
