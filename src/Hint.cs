/*
 * Reveals one more piece of a level's solution each time the hint button is pressed, but only
 * after Manager1's LevelTimer passes a set delay. ButtonDown reads the LevelNumber PlayerPrefs
 * value, looks up that level's Solution, Cells and Structure children, and adds one Solution child
 * not yet revealed to HintsTrans. It then hides every Solution child and shows again only those in
 * HintsTrans, so hints build up until Reset clears the list. While Back is active nothing happens.
 * Before the delay has passed, a countdown message is shown instead.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Hint : MonoBehaviour {

	public Transform Cells;
    public Transform Back;
    public Transform Sol;
	public Transform Levels;
	private bool found = false;
    public Text Mssg;
    public Transform MssgP;
    public List<Transform> HintsTrans = new List<Transform>();
	/// <summary>
	/// The delay is in minutes. It is compared against LevelTimer, which counts seconds, so it is
	/// multiplied by 60.
	/// </summary>
	public float TimeToHintInMins = 0.0f;
	public Transform Structure;
	public Transform Results;
	public Manager1 manager;
    
    public void Reset(){
		HintsTrans.Clear ();
		found = false;

	}

	// Use this for initialization
	void Start () {
	
	}

    void FindingRndSol(){
		// Once every Solution child is in HintsTrans, the retry loop below could never find a new
		// one, so nothing more is added.
		if (HintsTrans.Count < Sol.childCount) {
						// This retries random indices until it hits a child not already listed.
						// found is cleared afterwards so the next call loops again.
						while (!found) {
								int rn = Random.Range (0, Sol.childCount);
								if (!HintsTrans.Contains (Sol.GetChild (rn))) {
										HintsTrans.Add (Sol.GetChild (rn));
										found = true;
								}
						}
						found = false;
				}

	}

	 public void ButtonDown(){
		if (!Results.gameObject.activeSelf) {
						Sol = Levels.FindChild (PlayerPrefs.GetInt ("LevelNumber").ToString ()).FindChild ("Solution");
						Cells = Levels.FindChild (PlayerPrefs.GetInt ("LevelNumber").ToString ()).FindChild ("Cells");
						Structure = Levels.FindChild (PlayerPrefs.GetInt ("LevelNumber").ToString ()).FindChild ("Structure");
						// Back being active means a hint is already on screen. Pressing again then
						// does nothing, and the countdown branch is also skipped.
						if (manager.LevelTimer > TimeToHintInMins * 60.0f & !Back.gameObject.activeSelf) {
								FindingRndSol ();

								
								foreach (Transform trans in Cells) {
									
										if (trans.gameObject.layer == LayerMask.NameToLayer ("Cells")) {
												trans.GetComponent<Animator> ().Play ("CapsulOut", 0, 0.0f);
										}
								
								}

								Back.gameObject.SetActive (true);
								foreach (Transform trans in Sol) {
										
										trans.gameObject.SetActive (false);
										
								}
								foreach (Transform trans in HintsTrans) {
										
										trans.gameObject.SetActive (true);
										trans.GetComponent<ConnectedTo> ().ConnectedToBG.GetComponent<Animator> ().enabled = true;
										trans.GetComponent<ConnectedTo> ().ConnectedToBG.GetComponent<Animator> ().Play ("SolDot", 0, 0.0f);
										
								}
						} else if (!Back.gameObject.activeSelf) {
								// For example, with TimeToHintInMins 2 and LevelTimer 45, 75
								// seconds remain: 75/60 gives 1 minute, and (1.25 - 1) * 60 gives
								// 15, so the text reads "1 Min 15 Sec".
								Mssg.text = "Hint will be available in \n" + (int)(TimeToHintInMins * 60.0f - manager.LevelTimer) / 60 + " Min " + (int)(((TimeToHintInMins * 60.0f - manager.LevelTimer) / 60.0f - (int)(TimeToHintInMins * 60.0f - manager.LevelTimer) / 60) * 60.0f) + " Sec";
								MssgP.gameObject.SetActive (true);
								MssgP.GetComponent<Animator> ().Play ("MssgAnimi", 0, 0.0f);
								
						}
				}
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
