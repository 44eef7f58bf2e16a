using UnityEngine;

/// <summary>
/// One piece: its two ends, the dots on each, and the structure it sits on.
/// </summary>
public class CreatCell : MonoBehaviour {

	public GameObject ActiveObj1;
	public GameObject ActiveObj2;
	public int DotNum1;
	public int DotNum2;
	public Transform BGConnected;

	void Start () {
		AddDots (ActiveObj1, DotNum1);
		AddDots (ActiveObj2, DotNum2);
	}

	// Adds a black dot sprite for each dot, spaced along the end. An end that holds Dots also gets
	// the number made as its DotCount.
	void AddDots (GameObject End, int DotNum) {
		for (int i = 0; i < DotNum; i++) {
			GameObject Dot = new GameObject ("Dot");
			Dot.AddComponent<SpriteRenderer> ().color = Color.black;
			Dot.transform.parent = End.transform;
			Dot.transform.localPosition = new Vector3 ((i - (DotNum - 1) / 2.0f) * 0.3f, 0, 0);
		}
		if (End.GetComponent<Dots> () != null) {
			End.GetComponent<Dots> ().DotCount = DotNum;
		}
	}
}
