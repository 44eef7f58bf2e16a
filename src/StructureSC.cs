/*
 * Links or unlinks the dot cells attached to a structure's side children. ConnectDots visits each
 * child not tagged BGCell. For every neighbouring side whose ConnectedDotSide is filled, it points
 * this side's dot cell at that neighbour's cell and calls OnMouseUpX. DisConnectDots clears each
 * side's target, resets that cell's dots and empties ConnectedDotSide.
 */
using UnityEngine;
using System.Collections.Generic;

public class StructureSC : MonoBehaviour {
	/// <summary>
	/// Manager1 counts structures with this flag set to decide whether all cells are connected.
	/// </summary>
	public bool Connected = false;
	public List<int> Points = new List<int>();

	// Use this for initialization
	void Start () {
	
	}
	
	public void ConnectDots()
	{
		foreach (Transform tempsides in transform)
		{if(tempsides.tag != "BGCell")
			{
				for(int i = 0; i < tempsides.GetComponent<BGSides>().ConnectedTo.Count ; i++)
				{if(tempsides.GetComponent<BGSides>().ConnectedTo[i].GetComponent<BGSides>().ConnectedDotSide != null)
					{
						tempsides.GetComponent<BGSides>().ConnectedDotSide.transform.GetComponent<ConnectDots>().transformTBconnected = tempsides.GetComponent<BGSides>().ConnectedTo[i].GetComponent<BGSides>().ConnectedDotSide.transform;
 						tempsides.GetComponent<BGSides>().ConnectedDotSide.transform.GetComponent<ConnectDots>().OnMouseUpX();
 					}
 				}
 			}
 			
		}
		
		}
	public void DisConnectDots(){
		foreach (Transform tempsides in transform)
		{if(tempsides.tag != "BGCell"){
				// ConnectedDotSide is read without a null check, so every non-BGCell side must
				// hold a cell when this runs.
				tempsides.GetComponent<BGSides>().ConnectedDotSide.transform.GetComponent<ConnectDots>().transformTBconnected = null;
 				tempsides.GetComponent<BGSides>().ConnectedDotSide.transform.GetComponent<ConnectDots>().ResetThisSideCellDots();
 				tempsides.GetComponent<BGSides>().ConnectedDotSide = null;
 				
 			}
		}	
	}
	// Update is called once per frame
	void Update () {

		}
	}
