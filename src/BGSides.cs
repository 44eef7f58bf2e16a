using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One side of a board structure: the dots placed on it, the end that sits on it and the
/// neighbouring sides whose ends share dots with it.
/// </summary>
public class BGSides : MonoBehaviour {
	public List<int> MyPoint = new List<int>();
	public Transform ConnectedDotSide;
	public List<Transform> ConnectedTo = new List<Transform>();
}
