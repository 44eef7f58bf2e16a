using UnityEngine;

/// <summary>
/// Kept on a frozen solution piece: the structure it sat on.
/// </summary>
public class ConnectedTo : MonoBehaviour {
	public Transform ConnectedToBG;
}
