using UnityEngine;
using System.Collections.Generic;

public class createPuzzle : MonoBehaviour {
	//BlackPointsTransforms
	public int counter = 0;
	
	private int Temp1;

		
	private GameObject TempG;
	
	public List<Vector2> DotList = new List<Vector2>();
	public Transform CellSPref;
	public Transform CellSP;
	
	// Use this for initialization
	void Start () {
        
			// The integer Random.Range excludes its max, so the dot count is 1 to 3.
			Temp1 = Random.Range(1, 4);

			TempG = ((GameObject)GameObject.Instantiate (CellSPref.gameObject));
										TempG.GetComponent<CreatCell> ().DotNum2 = Temp1;
		
			TempG.transform.position = Vector3.zero;
			// Setting parent keeps the world position, so the cell stays at the origin.
			TempG.transform.parent = CellSP;
			TempG.GetComponent<CreatCell> ().enabled = true;


	
	}
	
	// Update is called once per frame
	void Update () {
	   
	
	}
}
