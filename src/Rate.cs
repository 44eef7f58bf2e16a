using UnityEngine;

public class Rate : MonoBehaviour 
{
	void Start () 
    {
	
	}
	
	public void ButtonDown()
    {
		// Opens the store page in the browser or the store app.
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.cell");
	}
	
	void Update () 
    {
	
	}
}
