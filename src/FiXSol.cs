/*
 * When Fix is set, Update freezes the layout in one frame: each cell's DotsP child stores the
 * cell's BGConnected in a new ConnectedTo, moves up under this object, loses its dot scripts,
 * collider and rigidbody, turns translucent and is hidden. Then every child not named DotsP is
 * destroyed and Fix is cleared.
 */
using UnityEngine;

public class FiXSol : MonoBehaviour {

    public bool Fix=false;

	void Start () {
	
	}
	
	void Update ()
    {
        if(Fix==true)
        {
            foreach(Transform t in transform)        // The cell
            {
                foreach(Transform t1 in t)  // The connect
                {
                    if(t1.name=="DotsP")    // Parent Dots
                    {
                        t1.gameObject.AddComponent<ConnectedTo>().ConnectedToBG = t1.parent.GetComponent<CreatCell>().BGConnected;
                        t1.parent = t1.parent.parent;
                        foreach (Transform t2 in t1)
                        {

                            Destroy(t2.GetComponent<Dots>());
                            Destroy(t2.GetComponent<ConnectDots>());
                            Destroy(t2.GetComponent<BoxCollider>());
                            Destroy(t2.GetComponent<Rigidbody>());

                            foreach(Transform t3 in t2)
                            {
                                // Alpha 150 of 255 gives about 59% opacity.
                                t3.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 150);
                            }
                        }
                        t1.gameObject.SetActive(false);
                    }
                }
            }

            // The DotsP objects moved up earlier survive by name; Destroy takes effect at the end
            // of the frame.
            foreach (Transform t in transform)
            {
                if(t.name!="DotsP")
                {
                    Destroy(t.gameObject);
                }
            }
            Fix = false;
        }
        
    }
}
