/*
 * On Start, instantiates one copy of CellSPref at the origin under CellSP, gives its CreatCell a
 * random dot count and enables that component.
 */
using UnityEngine;
using System.Collections.Generic;

public class createPuzzle : MonoBehaviour {
	//BlackPointsTransforms
	public int counter = 0;
	
	private int DotNum;

		
	private GameObject Cell;
	
	public List<Vector2> DotList = new List<Vector2>();
	public Transform CellSPref;
	public Transform CellSP;
	
	// Use this for initialization
	void Start () {
        
			// The integer Range excludes its maximum, so the count is 1, 2 or 3.
			DotNum = Random.Range(1, 4);

			Cell = ((GameObject)GameObject.Instantiate (CellSPref.gameObject));
										Cell.GetComponent<CreatCell> ().DotNum2 = DotNum;
		
			Cell.transform.position = Vector3.zero;
			Cell.transform.parent = CellSP;
			// CreatCell is enabled only after DotNum2 has been set.
			Cell.GetComponent<CreatCell> ().enabled = true;


	
	}
	
	// Update is called once per frame
	void Update () {
	   
	
	}
}
