/*
 * Lets the player drag one of a cell's two dots onto a background slot and, on release, attaches
 * the cell to that slot's structure. A press hinges the dot to the cell's rigidbody and unparents
 * it, so the cell swings while Update eases the dot toward the mouse. Each drag frame Update also
 * casts a ray into the BGCells layer and turns hits and misses into OnTriggerEnterX and
 * OnTriggerExitX calls, which colour slots and keep the target in BGCellTBConneceted. Release puts
 * the dot back in its rest pose and, if a slot is targeted, aligns the body in AllignPosAndAngle,
 * fills the BGSides and StructureSC records and calls the manager's UpdateConnections. The two
 * dots of a cell write into each other's PrevHit and read each other's target.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dots : MonoBehaviour 
{

    public Transform parentCell;

    /// <summary>
    /// Set by OnMouseDrag and cleared on release; while true, Update moves the dot and raycasts for
    /// slots.
    /// </summary>
    bool DragLock = false;
    Vector3 WorldPos;
    Vector3 WorldHitPos;

    /// <summary>
    /// Slot targeted during a drag: set by OnTriggerEnterX, cleared on exit and after release, and
    /// read by the other dot's AllignPosAndAngle through ActiveObjs.
    /// </summary>
    public Transform BGCellTBConneceted;
    public Transform Body;
    /// <summary>
    /// The structure chosen on release; it only holds a value from AllignPosAndAngle to the end of
    /// OnMouseUp.
    /// </summary>
    public Transform TempBGCellTBConneceted;
    public GameObject OtherSideTrans;
    public int DotCount;

    /// <summary>
    /// Last slot coloured green; exits do not clear it, so release can still hide it.
    /// </summary>
    public Transform TempPrecCon;

    bool MouseDown = false;


    /// <summary>
    /// HoverLock and HitLock gate Update's raycast so each hover gives one enter call.
    /// </summary>
    bool HoverLock = false;
    /// <summary>
    /// Slot the ray last entered; the other dot's OnTriggerEnterX also writes this field.
    /// </summary>
    public Transform PrevHit;
    bool HitLock = false;
    /// <summary>
    /// Holds a layer index, not a mask; Update turns it into a mask with 1 &lt;&lt; layerDots.
    /// </summary>
    LayerMask layerDots;


    public Transform DotP;
    /// <summary>
    /// Rest pose under DotP, captured once in Start and restored on every release.
    /// </summary>
    Vector3 initRota;
    Vector3 initPos;

    public Transform CellAnimi;
    bool AnimiLock = false;
    /// <summary>
    /// Ripple state for Update: counter counts down over CellAnimi's children, Interv is the next
    /// start time and timer the elapsed time.
    /// </summary>
    float timer = 0;
    float Interv = 0;
    int counter = 0;
    string AnimiName;

    /// <summary>
    /// The cell's two dots are appended on every press; OtherSideTrans and AllignPosAndAngle read
    /// it.
    /// </summary>
    public List<GameObject> ActiveObjs = new List<GameObject>();

    Transform Cam2;

    /// <summary>
    /// Body's Euler angles from the last drag frame; FaceCam reuses its z after release.
    /// </summary>
    Vector3 FinalEul;

    Manager1 manager;

    AudioSource Clicked;
    AudioSource MouseUpFX;

    void Start()
    {
        DotP = transform.parent;
        Clicked = GameObject.Find("Clicked").GetComponent<AudioSource>();
        MouseUpFX = GameObject.Find("MouseUp").GetComponent<AudioSource>();
        // NameToLayer gives an index such as 8, which Update shifts into the mask 1 << 8 = 256.
        layerDots = LayerMask.NameToLayer("BGCells");
        initRota = transform.localEulerAngles;
        initPos = transform.localPosition;
        // Needs a CellCirc child on the grandparent; the ripple in Update plays on its children.
        CellAnimi=transform.parent.parent.FindChild("CellCirc");
        Cam2 = GameObject.Find("Camera").transform;
        manager = GameObject.Find("Manager").transform.GetComponent<Manager1>();
    }

    void OnMouseDown()
    {
        Clicked.Play();
        counter = CellAnimi.childCount;
        MouseDown = true;
        AnimiName = "WaveCell";
        AnimiLock = true;
        CellAnimi.gameObject.SetActive(true);
        // OtherSideTrans ends as the last entry in ActiveObjs that is not this dot.
        ActiveObjs.Add(parentCell.GetComponent<CreatCell>().ActiveObj1);
        ActiveObjs.Add(parentCell.GetComponent<CreatCell>().ActiveObj2);
        foreach (GameObject ob in ActiveObjs)
        {
            if(ob!=transform.gameObject)
            {
                OtherSideTrans = ob;
            }
        }
        gameObject.layer = 0;
        // The hinge pins the dot to the cell's rigidbody about z; with the dot unparented and the
        // body no longer kinematic, dragging the dot swings the cell under physics.
        HingeJoint h_jo = gameObject.AddComponent<HingeJoint>();
        h_jo.connectedBody = parentCell.GetComponent<Rigidbody>();
        h_jo.axis = new Vector3(0, 0, 1);
        transform.parent = null;
        parentCell.GetComponent<Rigidbody>().isKinematic = false;
    }

    void OnMouseDrag()
    {
        DragLock = true;
    }

    void OnMouseUp()
    {
        MouseUpFX.Play();
        AnimiName = "WaveOut";
        AnimiLock = true;
        timer = 0;
        Interv = 0;
        // Restarting counter from the last child makes WaveOut take over any WaveCell ripple still
        // running.
        counter = CellAnimi.childCount;
        // TempPrecCon keeps the last green slot after its exit, so it is hidden here; ZoomOut
        // plays only while a slot is still recorded as hit.
        if (TempPrecCon != null)
        {
            TempPrecCon.GetComponent<SpriteRenderer>().enabled = false;
            TempPrecCon.GetComponent<SpriteRenderer>().color = Color.white;
            if(PrevHit!=null)
            {
                TempPrecCon.parent.GetComponent<Animator>().Play("ZoomOut", 0, 0);
            }
        }
        // Reparenting first puts localPosition back in DotP space, so AllignPosAndAngle tests the
        // rest position initPos.y, not the drop point.
        transform.parent = DotP;
        transform.localEulerAngles = initRota;
        transform.localPosition = initPos;
        Body.localEulerAngles = new Vector3(0, 0, Body.localEulerAngles.z);
        MouseDown = false;
        DragLock = false;
        parentCell.GetComponent<Rigidbody>().isKinematic = true;

        // The next press adds a fresh hinge, so this one goes now.
        Destroy(gameObject.GetComponent<HingeJoint>());
        FaceCam();
        // The cell is attached only when a free slot is still targeted at release.
        if (BGCellTBConneceted != null)
        {
            AllignPosAndAngle();

            Body.localEulerAngles = new Vector3(Body.localEulerAngles.x, 0, Body.localEulerAngles.z);
            // Slot A pairs this dot with side 2 and the other dot with side 1; any other slot name
            // swaps them. Each side gets that dot's DotCount and transform.
            if (TempBGCellTBConneceted != null)
            {
                if(BGCellTBConneceted.name=="A")
                {
                    foreach (Transform t in BGCellTBConneceted.parent)
                    {
                        if(t.name=="2")
                        {
                            t.GetComponent<BGSides>().MyPoint.Add(DotCount);
                            t.GetComponent<BGSides>().ConnectedDotSide = transform;
                        }
                        else if (t.name == "1")
                        {
                            t.GetComponent<BGSides>().MyPoint.Add(OtherSideTrans.GetComponent<Dots>().DotCount);
                            t.GetComponent<BGSides>().ConnectedDotSide = OtherSideTrans.transform;
                        }
                    }
                }
                else
                {
                    foreach (Transform t in BGCellTBConneceted.parent)
                    {
                        if (t.name == "2")
                        {
                            t.GetComponent<BGSides>().MyPoint.Add(OtherSideTrans.GetComponent<Dots>().DotCount);
                            t.GetComponent<BGSides>().ConnectedDotSide = OtherSideTrans.transform;
                        }
                        else if (t.name == "1")
                        {
                            t.GetComponent<BGSides>().MyPoint.Add(DotCount);
                            t.GetComponent<BGSides>().ConnectedDotSide = transform;
                        }
                    }
                }
                // Connected keeps later drags from targeting this structure, as OnTriggerEnterX
                // checks it.
                TempBGCellTBConneceted.GetComponent<StructureSC>().Connected = true;
                TempBGCellTBConneceted.GetComponent<StructureSC>().ConnectDots();
            }
            
            // OnTriggerExitX uses BGConnected to find and disconnect this cell's structure; it
            // becomes null when AllignPosAndAngle found none.
            parentCell.transform.GetComponent<CreatCell>().BGConnected = TempBGCellTBConneceted;
            TempBGCellTBConneceted = null;
            BGCellTBConneceted = null;
        }
        

        if(PrevHit!=null)
        {
            PrevHit.GetComponent<SpriteRenderer>().enabled = false;
        }
        manager.UpdateConnections();
    }

    /// <summary>
    /// Turns Body along the horizontal offset from the camera, with y taken from Body's own height,
    /// then restores the roll from the last drag frame, so FinalEul.z of 30 keeps a 30 degree roll.
    /// </summary>
    void FaceCam()
    {
        Body.rotation = Quaternion.LookRotation(new Vector3(Body.position.x-Cam2.position.x, Body.position.y, Body.position.z-Cam2.position.z));
        Body.eulerAngles = new Vector3(Body.eulerAngles.x, Body.eulerAngles.y, FinalEul.z);
    }

    /// <summary>
    /// Moves Body onto the structure targeted by either dot, with the last such entry in ActiveObjs
    /// winning, then fills its Points in an order set by the side this dot rests on.
    /// </summary>
    void AllignPosAndAngle()
    {
        for (int i = 0; i < ActiveObjs.Count; i++)
        {
            if (ActiveObjs[i].GetComponent<Dots>().BGCellTBConneceted!=null)
            {
                Body.transform.position = ActiveObjs[i].GetComponent<Dots>().BGCellTBConneceted.transform.parent.position;
                TempBGCellTBConneceted = ActiveObjs[i].GetComponent<Dots>().BGCellTBConneceted.transform.parent;
            }
        }
        if (TempBGCellTBConneceted != null)
        {
            TempBGCellTBConneceted.GetComponent<StructureSC>().Points.Clear();


            // & binds tighter than ||, so this reads (A and below) or (B and above). Example: rest
            // y -0.2 on slot A gives z = structure z + 180 truncated, so 90.6 becomes 270, and
            // Points becomes DotNum2, DotNum1. A rest y of exactly 0 matches neither branch and
            // leaves Points empty.
            if (BGCellTBConneceted.name=="A" & transform.localPosition.y<0 || BGCellTBConneceted.name == "B" & transform.localPosition.y>0)
            {
                Body.transform.eulerAngles = new Vector3(Body.transform.eulerAngles.x, 0, (int)(TempBGCellTBConneceted.eulerAngles.z + 180));
                TempBGCellTBConneceted.GetComponent<StructureSC>().Points.Add(parentCell.GetComponent<CreatCell>().DotNum2);
                TempBGCellTBConneceted.GetComponent<StructureSC>().Points.Add(parentCell.GetComponent<CreatCell>().DotNum1);
            }
            else if(BGCellTBConneceted.name == "A" & transform.localPosition.y > 0 || BGCellTBConneceted.name == "B" & transform.localPosition.y < 0)
            {
                Body.transform.eulerAngles = new Vector3(Body.transform.eulerAngles.x, 0, (int)(TempBGCellTBConneceted.eulerAngles.z));
                TempBGCellTBConneceted.GetComponent<StructureSC>().Points.Add(parentCell.GetComponent<CreatCell>().DotNum1);
                TempBGCellTBConneceted.GetComponent<StructureSC>().Points.Add(parentCell.GetComponent<CreatCell>().DotNum2);
            }
        }
    }

    /// <summary>
    /// Called from Update's raycast, not by Unity physics; it acts only on BGCell tags while the
    /// dot is pressed.
    /// </summary>
    void OnTriggerEnterX(Transform coll)
    {
        if (coll.tag == "BGCell" &MouseDown==true)
        {
            
            // A new slot on a free structure becomes the target; a slot already targeted or on a
            // connected structure is shown red instead.
            if (coll != BGCellTBConneceted & coll.transform.parent.GetComponent<StructureSC>().Connected==false)
            {
                    BGCellTBConneceted = coll;
                BGCellTBConneceted.parent.GetComponent<Animator>().Play("ZoomIn", 0, 0);
                
                // Every branch shows the target green; only a different earlier slot is reset to
                // white, and it stays enabled.
                if (TempPrecCon != null)
                {
                    if (BGCellTBConneceted != TempPrecCon)
                    {
                        BGCellTBConneceted.GetComponent<SpriteRenderer>().enabled = true;
                        BGCellTBConneceted.GetComponent<SpriteRenderer>().color = Color.green;
                        TempPrecCon.GetComponent<SpriteRenderer>().color = Color.white;
                    }
                    else
                    {
                        BGCellTBConneceted.GetComponent<SpriteRenderer>().enabled = true;
                        BGCellTBConneceted.GetComponent<SpriteRenderer>().color = Color.green;
                    }
                }
                else
                {
                    BGCellTBConneceted.GetComponent<SpriteRenderer>().enabled = true;
                    BGCellTBConneceted.GetComponent<SpriteRenderer>().color = Color.green;
                }

                    TempPrecCon = BGCellTBConneceted ;
                // The other dot's PrevHit becomes the target's last sibling under the structure,
                // which that dot hides on its own release.
                foreach(Transform t in TempPrecCon.parent)
                {
                    if(t!=TempPrecCon)
                    {
                        OtherSideTrans.GetComponent<Dots>().PrevHit = t;
                    }
                }
            }
            else
            {
                coll.GetComponent<SpriteRenderer>().enabled = true;
                coll.GetComponent<SpriteRenderer>().color = Color.red;
            }
        }
    }

    /// <summary>
    /// Leaving any slot during a press detaches the cell: it clears the target's Points, empties
    /// MyPoint on each side of the committed structure, disconnects it and forgets BGConnected.
    /// </summary>
    void OnTriggerExitX(Transform coll)
    {
        if (coll.tag == "BGCell" & MouseDown == true)
        {
            if (BGCellTBConneceted != null)
            {
                BGCellTBConneceted.transform.parent.GetComponent<StructureSC>().Points.Clear();
                BGCellTBConneceted.parent.GetComponent<Animator>().Play("ZoomOut", 0, 0);
                if(parentCell.transform.GetComponent<CreatCell>().BGConnected!=null)
                {
                    foreach(Transform t in parentCell.transform.GetComponent<CreatCell>().BGConnected)
                    {
                        t.GetComponent<BGSides>().MyPoint.Clear();
                    }
                }
            }
            if (parentCell.GetComponent<CreatCell>().BGConnected != null)
            {
                parentCell.GetComponent<CreatCell>().BGConnected.GetComponent<StructureSC>().DisConnectDots();
                parentCell.GetComponent<CreatCell>().BGConnected.GetComponent<StructureSC>().Connected = false;
            }
            parentCell.GetComponent<CreatCell>().BGConnected = null;
            if(coll.transform.parent.GetComponent<StructureSC>().Connected==false)
            {
                coll.GetComponent<SpriteRenderer>().enabled = false;
                coll.GetComponent<SpriteRenderer>().color = Color.white;
            }
            else
            {
                coll.GetComponent<SpriteRenderer>().enabled = false;
                coll.GetComponent<SpriteRenderer>().color = Color.white;
            }
            if (BGCellTBConneceted != null)
            {
                if (coll.transform.parent.GetComponent<StructureSC>().Connected == false)
                {
                    coll.GetComponent<SpriteRenderer>().enabled = false;
                    coll.GetComponent<SpriteRenderer>().color = Color.white;
                }
                else
                {
                    // The sprite was already hidden above, so a still-connected structure only has
                    // its colour set to green.
                    coll.GetComponent<SpriteRenderer>().color = Color.green;
                }
            }
            // Clearing PrevHit makes Update's miss branch call this exit only once.
            BGCellTBConneceted = null;
            PrevHit = null;
            OtherSideTrans.GetComponent<Dots>().PrevHit = null;
        }
    }

    void Update()
    {
        if(DragLock==true)
        {
            WorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            WorldPos= new Vector3(WorldPos.x, WorldPos.y, 0);
            // Lerp with 0.3 covers 30% of the gap per frame: from x 0 toward a mouse at x 10 the
            // dot goes to 3, 5.1, 6.57, so speed depends on frame rate.
            transform.position=Vector3.Lerp(transform.position, WorldPos, 0.3f);

            Body.eulerAngles = new Vector3(Body.transform.eulerAngles.x, 0, Body.eulerAngles.z);

            // The ray starts at z -0.5 and runs 2.5 along +z, so it hits BGCells colliders between
            // z -0.5 and 2.
            WorldHitPos = new Vector3(WorldPos.x, WorldPos.y, -0.5f);
            RaycastHit hit;
            if(Physics.Raycast(WorldHitPos, Vector3.forward, out hit, 2.5f, 1 << layerDots))
            {
                // HoverLock lets enter fire once per hover; it is reset when the ray misses, or when
                // it moves straight onto another slot, which is exited first.
                if (HoverLock==true & hit.transform != PrevHit)
                {
                    if (PrevHit != null)
                    {
                        OnTriggerExitX(PrevHit);
                    }
                    HoverLock = false;
                }
                if (HoverLock==false)
                {
                    OnTriggerEnterX(hit.transform);
                    PrevHit = hit.transform;
                    HoverLock = true;
                    HitLock = true;
                }
            }
            else
            {
                // A miss re-arms the enter and exits the last slot if one is still recorded.
                if(HitLock==true)
                {
                    HoverLock = false;
                    HitLock = false ;
                }
                if (PrevHit!=null)
                {
                    OnTriggerExitX(PrevHit);
                }
            }
            FinalEul = Body.eulerAngles;
        }

        if(AnimiLock==true)
        {
            // Starts at most one child per frame, each 0.05 s after the last, from the last child
            // to the first: with 4 children once timer passes 0, 0.05, 0.1 and 0.15, then the
            // state resets for the next run.
            timer = Time.deltaTime + timer;
            if (timer>Interv)
            {
                CellAnimi.GetChild(counter - 1).GetComponent<Animator>().Play(AnimiName, 0, 0);
                Interv = Interv + 0.05f;
                counter= counter-1;
                if (counter==0)
                {
                    AnimiLock = false;
                    timer = 0;
                    Interv = 0;
                    counter = CellAnimi.childCount;
                }
            }
        }
    }
}
