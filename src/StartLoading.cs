using UnityEngine;

public class StartLoading : MonoBehaviour {
	public GameObject Loading;
	public GameObject Settings;

	// Use this for initialization
	void Start () {
	
	}
	public void ButtonDown () {
		
		
		
		// The overlay is activated first so its Animator can play.
		Loading.SetActive(true);
		Loading.GetComponent<Animator>().Play("Loading",0 , 0.0f);
		
		
		
		}
	public void SettingsButton(){
		Settings.SetActive(true);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
