/*
 * Tracks the active level: its cell count, how many structures report Connected, and whether every
 * placed cell has used all its dots. Start selects the level whose name matches the LevelNumber
 * PlayerPrefs value and caches its Cells and Structure, and Reset zeros per-level state.
 * UpdateConnections is public and not called within this class; it decides between success and
 * incomplete and shows the result through PlayResult. Update plays the banner's wave-out, blends
 * the background colour when LockColor is set, and shows the rate panel after the last level.
 * FixedUpdate advances LevelTimer, which Hint reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Manager1 : MonoBehaviour {

	public Transform Cells;//Parent of the cells
	public Transform Structure;//Parent of the structure

	public Text CellCountTxt;
	public Text ConnectionsTxt;
	public Text StatusTxt;

	private int counter = 0;
	/// <summary>
	/// FreeSides is summed for one side at a time and set back to zero after each comparison.
	/// </summary>
	private int FreeSides= 0;

	private bool ActiveCellsLock = false;
	/// <summary>
	/// NotSolved becomes true when any checked cell still has dots available. It is cleared at the
	/// end of every UpdateConnections call.
	/// </summary>
	private bool NotSolved = false;

	private List<Transform> ActiveCells = new List<Transform>();

	public Text BigResultTxt;
	public Transform BigResults;
	private float timer = 0;
	private bool AnimiLock = false;
	private float Interv = 0;

	public Transform Next;
	/// <summary>
	/// Holds the localScale of Result children captured in PlayResult, so Update can restore them
	/// after the wave-out animation.
	/// </summary>
	private List<Vector3> Scales = new List<Vector3>();

    public Transform Rate;
	
	/// <summary>
	/// The colour blend runs when Reset sees this level number. Each finished blend adds 3, so a
	/// start of 4 gives blends at levels 4, 7 and 10.
	/// </summary>
	public int LevelInt = 4;//Find Level with backgroun color change

	/// <summary>
	/// Counted in seconds. It is zeroed by Reset, and by NEXtBACk when a hint is closed.
	/// </summary>
	public float LevelTimer ;//To testhow it takes level to be solved
	
	public Transform Levels;//Levels parent

	public Text LevelTxt;

	public bool initialStart;
	public GameObject Loading;
	
	/// <summary>
	/// A blend reads entries colorCounter and colorCounter + 1, so the array needs one more colour
	/// than the number of blends that run.
	/// </summary>
	public Color32[] BGColors;
	public bool LockColor;
	public Transform BG;
	private int colorCounter;
	private float ColorTimer = 0;

    private bool RateLock;
    private float RateTimer;
	public Transform HowToPPlay;
	public void Reset(){
		ConnectionsTxt.text = "Connections: 0";
		StatusTxt.text = "INCOMPLETE";
		StatusTxt.color = new Color32 (255, 69, 0, 170);
		counter = 0;
		FreeSides= 0;
		ActiveCellsLock = false;
		ActiveCells.Clear ();
		NotSolved = false;
		timer = 0;
		AnimiLock = false;
		Interv = 0;
		Scales.Clear ();

		LevelTimer = 0;
		
		
		if (PlayerPrefs.GetInt("LevelNumber") == LevelInt) {
			LockColor = true;
		}

	}
	
	public void Start () {

		// GetInt returns 0 for a missing key, so a first run starts at level 1.
		if (PlayerPrefs.GetInt ("LevelNumber") == 0) {
			PlayerPrefs.SetInt ("LevelNumber", 1);
		}

		Reset ();
		LevelTxt.text = "Level "+PlayerPrefs.GetInt ("LevelNumber");
		
		
		
		
		
		// Level objects are named by their number as text. If none matches, Cells and Structure
		// keep their inspector values.
		foreach (Transform Level in Levels) {
			
			if(Level.name == PlayerPrefs.GetInt("LevelNumber").ToString())
			{Cells = Level.FindChild("Cells"); Structure = Level.FindChild("Structure");}
		}

		// initialStart is false only on the first Start. That call plays the loading fade-out
		// instead of activating the level, and shows how-to-play for levels 1 and 2. Later calls,
		// such as the one from NEXtBACk, activate the level directly.
		if (initialStart) {
			
			foreach (Transform Level in Levels) {
				
				if (Level.name == PlayerPrefs.GetInt ("LevelNumber").ToString ()) {
					Level.gameObject.SetActive (true);
				}
			}
		}

		if (!initialStart) {
						Loading.GetComponent<Animator> ().Play ("FadeOut", 0, 0.0f);
						initialStart = true;
						if (PlayerPrefs.GetInt ("LevelNumber") < 3) {
								HowToPPlay.gameObject.SetActive (true);
						}
				}
		 
		
		CellCountTxt.text = "Cell Count: "+Cells.childCount;
	}

	public void UpdateConnections(){
		// counter is zeroed here, as Update may have left it at a wave index, and at the end of
		// this method, so every call recounts the connected structures from scratch.
		counter = 0;
		foreach (Transform Struct in Structure) {
			if(Struct.GetComponent<StructureSC>().Connected)
			{counter = counter + 1;}
		}
		ConnectionsTxt.text = "Connections: " + counter;

		// The solved check runs only once the number of connected structures reaches the number of
		// cells.
		if (counter >= Cells.childCount) {
			// ActiveCellsLock fills ActiveCells once per level, so later calls don't add duplicates.
			// Reset clears both.
			if (!ActiveCellsLock) {
				foreach (Transform Cell in Cells) {
					CreatCell cellScript = Cell.GetComponent<CreatCell> ();
					if (cellScript.ActiveObj1 != null)
					{ActiveCells.Add (cellScript.ActiveObj1.transform);}
					if (cellScript.ActiveObj2 != null)
					{ActiveCells.Add (cellScript.ActiveObj2.transform);}
				}
			}

			foreach (Transform ActiveCell in ActiveCells) {
				ConnectDots cellDots = ActiveCell.GetComponent<ConnectDots> ();
				// Only cells that still have dots available, or that have no dots at all, are
				// checked.
				if (cellDots.AvailableDots > 0 || cellDots.DotCount == 0) {
					Transform prevHit = ActiveCell.GetComponent<Dots> ().PrevHit;
					if (prevHit != null && prevHit.parent.GetComponent<StructureSC> ().Connected) {
						foreach (Transform Side in prevHit.parent) {
							// The side of the hit structure that holds this cell counts how many
							// of its linked sides are still empty. For example, with 1 available
							// dot and 2 free sides, WrongConnection plays; it also plays when no
							// side is free. A side with no links flags the cell if it has dots.
							if (Side.tag == "Sides" && Side.GetComponent<BGSides> ().ConnectedDotSide == ActiveCell) {
								BGSides sides = Side.GetComponent<BGSides> ();
								if (sides.ConnectedTo.Count > 0) {
									foreach (Transform OtherSide in sides.ConnectedTo) {
										if (OtherSide.GetComponent<BGSides> ().ConnectedDotSide == null)
										{FreeSides = FreeSides + 1;}
									}
									if (cellDots.AvailableDots < FreeSides)
									{prevHit.GetComponent<Animation> ().Play ("WrongConnection");}
									else if (FreeSides == 0)
									{prevHit.GetComponent<Animation> ().Play ("WrongConnection");}
									FreeSides = 0;
								} else if (sides.ConnectedTo.Count == 0 & cellDots.DotCount > 0) {
									prevHit.GetComponent<Animation> ().Play ("WrongConnection");
								}
							}
						}
					}
					if (cellDots.AvailableDots > 0) {
						NotSolved = true;
					}
				}
			}

			if (!NotSolved) {
				StatusTxt.text = "Success";
				StatusTxt.color = Color.green;
				PlayResult ("COMPLETED", "WaveCell", Color.green);
				// The last level is the one whose name matches the last child of Levels. On it,
				// RateLock starts the delay before the rate panel instead of showing Next.
				string lastLevelName = Levels.GetChild (Levels.childCount - 1).name;
				if (PlayerPrefs.GetInt ("LevelNumber").ToString () == lastLevelName) {
					print ("Last Level");
					RateLock = true;
				}
				if (PlayerPrefs.GetInt ("LevelNumber").ToString () != lastLevelName) {
					Next.gameObject.SetActive (true);
				}
			} else {
				PlayResult ("INCOMPLETE", "WaveCell", new Color32 (131, 0, 0, 255));
			}
			ActiveCellsLock = true;
		} else if (BigResults.gameObject.activeSelf) {
			AnimiLock = true;
		}

		counter = 0;
		NotSolved = false;
	}

	/// <summary>
	/// The sound plays when the SoundFX preference is 0, which is also its value when unset.
	/// </summary>
	void PlayResult(string Result1, string AnimiName, Color color1){
		BigResultTxt.text = Result1;
		BigResultTxt.color = color1;
		BigResults.gameObject.SetActive (true);
		if (PlayerPrefs.GetInt ("SoundFX") == 0) {
			BigResults.GetComponent<AudioSource> ().Play ();
		}
		foreach (Transform ResultCell in BigResults) {
			if (ResultCell.tag == "Result") {
				Scales.Add (ResultCell.localScale);
				ResultCell.GetComponent<Animator> ().Play (AnimiName, 0, 0.0f);
			}
		}
	}

	// Update is called once per frame
	void Update () {

        //Result Background Waving
		if (AnimiLock) {
			// Each time timer passes Interv, one more child waves out and Interv moves 0.05 s
			// later. Children therefore leave about 0.05 s apart. After the last child, the scales
			// are restored, the banner is hidden and all wave state is zeroed.
			timer = Time.deltaTime + timer;
				if(timer > Interv){
				
				if(BigResults.GetChild(counter).tag == "Result")
				{BigResults.GetChild(counter).GetComponent<Animator>().Play("WaveOut", 0,0.0f );}
				
				Interv = Interv + 0.05f;
				counter = counter +1;
				
				if(counter == BigResults.childCount )
				{
					for(int i = 0; i< BigResults.childCount; i++)
					{
						if(BigResults.GetChild(i).tag == "Result")
						{BigResults.GetChild(i).localScale = Scales[i];}
					}
					
					BigResults.gameObject.SetActive(false);
					AnimiLock = false;
					timer = 0;
					Interv = 0;
					counter = 0;
				}
				
			
				
				}
				
			
			}
		//Escape
		if (Input.GetKeyDown (KeyCode.Escape))
			Application.LoadLevel (0);
		//Background Color Change
		if (LockColor) {
			
			ColorTimer += Time.deltaTime;
			// ColorTimer * 0.6 is the blend fraction, so one blend takes about 1 / 0.6 ≈ 1.67
			// seconds.
			BG.GetComponent<Image>().color = Color32.Lerp(BGColors[colorCounter],BGColors[colorCounter+ 1] ,ColorTimer *0.6f);
			if(ColorTimer *0.6f >= 1){
				colorCounter++;
				LevelInt = LevelInt + 3;
				LockColor = false;
				ColorTimer = 0;
			}
			
			
		}

        if (RateLock)
        {
            RateTimer += Time.deltaTime;
            // The rate panel appears about 1.2 seconds after the last level is completed.
            if (RateTimer > 1.2f)
            {
                Rate.gameObject.SetActive(true);
                RateLock = false;
            }
        }

    }

	/// <summary>
	/// Inside FixedUpdate, Time.deltaTime is the fixed step, so LevelTimer adds one step of seconds
	/// per physics tick.
	/// </summary>
	void FixedUpdate(){
		LevelTimer += Time.deltaTime;
	}
}
