/*
 * Handles two buttons that are told apart by their GameObject name. "Back" closes a hint: it
 * replays CapsulIn on cell-layer children, disables the Structure animators and turns the
 * structures black, hides Solution children, zeros LevelTimer so the hint delay starts again, and
 * hides itself. "Next" moves LevelNumber up unless the current level is the last one. It then
 * plays LevelOut on the current level, reruns manager.Start and Hint.Reset, and activates the next
 * level.
 */
using UnityEngine;

public class NEXtBACk : MonoBehaviour {
	public Transform SolP;
	public Hint HintSc;
	public Transform Structure;
	public Manager1 manager;
	public Transform NextLevelTrans;
	public Transform CurrentLevelTrans;
	public AudioSource ClickedFX;
	public Transform Levels;
	
	// Use this for initialization
	void OnEnable () {

		// The current level is captured on enable, before Next raises LevelNumber, so LevelOut
		// plays on the level being left.
		CurrentLevelTrans = HintSc.Levels.FindChild (PlayerPrefs.GetInt ("LevelNumber").ToString ());
		
	}
	public void ButtonDown(){

		
		if (name == "Back") {
			ClickedFX.Play ();
			foreach (Transform trans in HintSc.Cells) {
				if (trans.gameObject.layer == LayerMask.NameToLayer ("Cells")) {
					trans.GetComponent<Animator> ().Play ("CapsulIn", 0, 0.0f);
				}
			}
			
			
			foreach (Transform trans in HintSc.Structure)
			{trans.GetComponent<Animator>().enabled = false ;
				trans.GetComponent<SpriteRenderer>().color = Color.black;}
			foreach (Transform trans in HintSc.Sol) {
				
				trans.gameObject.SetActive(false);
				
			}
			manager.LevelTimer=0;
		gameObject.SetActive (false);
				
		
		} else if (name == "Next") {
			print (PlayerPrefs.GetInt ("LevelNumber"));
			if(PlayerPrefs.GetInt ("LevelNumber").ToString ()  != Levels.GetChild (Levels.childCount - 1).name)
			{
					PlayerPrefs.SetInt ("LevelNumber", PlayerPrefs.GetInt ("LevelNumber") + 1);
				}
			 
			ClickedFX.Play ();
			print (PlayerPrefs.GetInt ("LevelNumber"));
			// This tests the number before the increment. On the last level the search is skipped,
			// so NextLevelTrans keeps whatever it held before.
			if((PlayerPrefs.GetInt ("LevelNumber") - 1).ToString () != Levels.GetChild (Levels.childCount - 1).name)
			{
				foreach (Transform Level in Levels) {
					if (Level.name == PlayerPrefs.GetInt ("LevelNumber").ToString ()) {
						NextLevelTrans = Level;
					}
				}
			}
			else {print ("Last");}
			if (NextLevelTrans != null) {
				
				CurrentLevelTrans.GetComponent<Animator> ().Play ("LevelOut",0 , 0.0f);
				
				manager.Start ();
				HintSc.Reset();
				NextLevelTrans.gameObject.SetActive (true);
				transform.parent.gameObject.SetActive(false);
				transform.gameObject.SetActive(false);

			}
			
		}
				
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
