using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One end of a piece holding a row of dot sprites; ends dropped on each other share dots, turning
/// the shared ones red and the free ones black.
/// </summary>
public class DotsSc : MonoBehaviour {

    public int DotCount;
    public int NumberOfConnectedDots;
    public List<Transform> ConnectedEndList;
    public List<int> DotsShared;
    public Transform TempConnectedEnd;
    public int AvailableDots;
    public CreatCell parentCell;
    public int OtherAvailableDots;

    Vector2 WorldPos1;
    Vector3 WorldPos;
    Vector3 WorldHitPos;

    bool Lock1 = false;

    LayerMask layerDots;

    public Transform HitTransform;
    bool ColorLock = false;
    public Transform transformTBconnected;

    public Transform ParentCell;

    void Start () 
    {
        layerDots = LayerMask.NameToLayer("Dots");
        // Each child is one dot, so the count equals the children at start.
        DotCount = transform.childCount;
        AvailableDots = DotCount;
    }

    void OnMouseDown()
    {
        gameObject.layer = 0;
        HingeJoint h_jo = gameObject.AddComponent<HingeJoint>();
        h_jo.connectedBody = parentCell.GetComponent<Rigidbody>();
        h_jo.axis = new Vector3(0, 0, 1);
        parentCell.GetComponent<Rigidbody>().isKinematic = false;
    }

    void OnMouseDrag()
    {
        Lock1 = true;
    }

    void OnMouseUp()
    {
        Lock1 = false;
        BlackColor(); 
        if(transformTBconnected!=null)
        {
            
            DotsSc tempDotsSc = transformTBconnected.GetComponent<DotsSc>();
            if (ConnectedEndList.Contains(transformTBconnected)==false)
            {
                ConnectedEndList.Add(transformTBconnected);
            }
            if(tempDotsSc.ConnectedEndList.Contains(transform)==false)
            {
                tempDotsSc.ConnectedEndList.Add(transform);
            }
            // The smaller free count is shared, e.g. 3 free against 2 gives 1 left here and 0
            // there, and 2 is recorded on both sides.
            if(AvailableDots>= tempDotsSc.AvailableDots)
            {
                AvailableDots -= tempDotsSc.AvailableDots;
                DotsShared.Add(tempDotsSc.AvailableDots);
                tempDotsSc.DotsShared.Add(tempDotsSc.AvailableDots);
                for (int j=0;j<tempDotsSc.AvailableDots;j++)
                {
                    transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.red;
                    transformTBconnected.GetChild(0).transform.GetComponent<SpriteRenderer>().color = Color.red;
                    // Moves the first dot to the end each pass, so the recoloured dots collect at
                    // the back and the free ones stay at the front, matching UpdateDotRenderer.
                    transform.GetChild(0).SetAsLastSibling();
                    transformTBconnected.GetChild(0).SetAsLastSibling();
                }
                tempDotsSc.AvailableDots = 0;
            }
            else
            {
                tempDotsSc.AvailableDots -= AvailableDots;
                DotsShared.Add(AvailableDots);
                tempDotsSc.DotsShared.Add(AvailableDots);
                for (int j = 0; j < AvailableDots; j++)
                {
                    transformTBconnected.GetChild(0).transform.GetComponent<SpriteRenderer>().color = Color.red;
                    transform.GetChild(0).transform.GetComponent<SpriteRenderer>().color = Color.red;
                    transform.GetChild(0).SetAsLastSibling();
                    transformTBconnected.GetChild(0).SetAsLastSibling();
                }
                AvailableDots = 0;
            }
            transformTBconnected = null;
        }
        else
        {
            // Dropped on nothing, so every link of this end is undone.
            ResetThisSideCellDots();
        }
        parentCell.GetComponent<Rigidbody>().isKinematic = true;
        Destroy(gameObject.GetComponent<HingeJoint>());
        gameObject.layer = LayerMask.NameToLayer("Dots");
        CheckIfOtherSideStillConnected();
    }

    void ResetThisSideCellDots()
    {
        for(int i=0;i<ConnectedEndList.Count;i++)
        {
            // DotsShared is kept in step with ConnectedEndList, so index i gives the dots lent to
            // that end.
            ConnectedEndList[i].GetComponent<DotsSc>().AvailableDots += DotsShared[i];
            ConnectedEndList[i].GetComponent<DotsSc>().UpdateDotRenderer();
            int sharedIndex = ConnectedEndList[i].GetComponent<DotsSc>().ConnectedEndList.IndexOf(transform);
            if (sharedIndex >= 0 && sharedIndex < ConnectedEndList[i].GetComponent<DotsSc>().DotsShared.Count)
            {
                ConnectedEndList[i].GetComponent<DotsSc>().DotsShared.RemoveAt(sharedIndex);
            }
            ConnectedEndList[i].GetComponent<DotsSc>().ConnectedEndList.Remove(transform);
        }
        ConnectedEndList.Clear();
        DotsShared.Clear();
        AvailableDots = DotCount;
        UpdateDotRenderer();
    }

    void UpdateDotRenderer()
    {
        // All red first, then the first AvailableDots children black; this relies on free dots
        // being the front children.
        for (int j = 0; j < DotCount; j++)
        {
            transform.GetChild(j).GetComponent<SpriteRenderer>().color = Color.red;
        }
        for(int i=0;i<AvailableDots;i++)
        {
            transform.GetChild(i).GetComponent<SpriteRenderer>().color = Color.black;
        }
    }

    void CheckIfOtherSideStillConnected()
    {
        GameObject temOp;
        if(ParentCell.GetComponent<CreatCell>().ActiveObj1 != gameObject)
        {
            temOp = ParentCell.GetComponent<CreatCell>().ActiveObj1;
        }
        else
        {
            temOp = ParentCell.GetComponent<CreatCell>().ActiveObj2;
        }

        if(temOp!=null)
        {
            for (int i = 0; i < temOp.GetComponent<DotsSc>().ConnectedEndList.Count; i++)
            {
                // Resets the other end once for each of its links whose box no longer overlaps it.
                if (temOp.GetComponent<BoxCollider>().bounds.Intersects(temOp.GetComponent<DotsSc>().ConnectedEndList[i].GetComponent<BoxCollider>().bounds)==false)
                {
                    temOp.GetComponent<DotsSc>().ResetThisSideCellDots();
                }
            }
        }
    }

    void BlackColor()
    {
        if(HitTransform!=null)
        {
            foreach (Transform t in HitTransform)
            {
                if(t.GetComponent<SpriteRenderer>().color!=Color.red)
                {
                    t.GetComponent<SpriteRenderer>().color = Color.black;
                }
            }
            foreach (Transform t in transform)
            {
                if(t.GetComponent<SpriteRenderer>().color!=Color.red)
                {
                    t.GetComponent<SpriteRenderer>().color = Color.black;
                }
            }

        }
    }

    void AllBlackColor()
    {
        if (HitTransform != null)
        {
            foreach (Transform t in HitTransform)
            {
                t.GetComponent<SpriteRenderer>().color = Color.black;
            }
            foreach (Transform t in transform)
            {
                t.GetComponent<SpriteRenderer>().color = Color.black;
            }
        }
    }

        void Update()
        {
            if (Lock1 == true)
            {
                WorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                WorldPos = new Vector3(WorldPos.x, WorldPos.y, 0);
                transform.position = WorldPos;

                WorldHitPos = new Vector3(WorldPos.x, WorldPos.y, -0.5f);
                RaycastHit hit;
                if (Physics.Raycast(WorldHitPos, Vector3.forward, out hit, 2.5f, 1 << layerDots))
                {
                    HitTransform = hit.transform;
                    // Only highlights when both ends still have free dots; ColorLock keeps this to
                    // one pass per hover.
                    if ((ColorLock == false) & (hit.transform.GetComponent<DotsSc>().AvailableDots > 0) & (AvailableDots > 0))
                    {
                        transformTBconnected = HitTransform;
                        foreach (Transform t in HitTransform)
                        {
                            if (t.GetComponent<SpriteRenderer>().color != Color.red)
                            {
                                t.GetComponent<SpriteRenderer>().color = Color.green;
                            }
                        }
                        foreach (Transform t in transform)
                        {
                            if (t.GetComponent<SpriteRenderer>().color != Color.red)
                            {
                                t.GetComponent<SpriteRenderer>().color = Color.green;
                            }
                        }
                        ColorLock = true;
                    }
                }
                else
                {
                    if (ColorLock == true)
                    {
                        transformTBconnected = null;
                        // HitTransform still holds the last hit, so its dots go back to black
                        // here.
                        foreach (Transform t in HitTransform)
                        {
                            if (t.GetComponent<SpriteRenderer>().color != Color.red)
                            {
                                t.GetComponent<SpriteRenderer>().color = Color.black;
                            }
                        }
                        foreach (Transform t in transform)
                        {
                            if (t.GetComponent<SpriteRenderer>().color != Color.red)
                            {
                                t.GetComponent<SpriteRenderer>().color = Color.black;
                            }
                        }
                        ColorLock = false;
                    }
                }
            }
        }
}
