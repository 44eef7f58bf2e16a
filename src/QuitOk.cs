using UnityEngine;

public class QuitOk : MonoBehaviour {
	public GameObject Mssg;
	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// Only plays the exit animation. The message object stays active.
	/// </summary>
	public void ButtonDown () {
		Mssg.GetComponent<Animator>().Play("MssgAnimiOut",0 , 0.0f);

		
	
	}
	public void ButtonDownQuit(){
		Application.Quit();
	}
	public void BacktoMain(){
		// Scene 0 is the first scene in the build list.
		Application.LoadLevel(0);
		}
	public void ButtonDownSettings(){
		Mssg.SetActive(false);
		
	}

	// Update is called once per frame
	void Update () {
	
	}
}
