/*
 * Keeps count of the free dots on one end of a piece and of the other ends that share dots with
 * it. On release, OnMouseUpX links this end to transformTBconnected both ways, shares the smaller
 * free count of the two, and reddens that many dots on each end. Without such an end, it undoes
 * every link of this end. In both cases it then restores the drag state and drops the other end's
 * links if that end no longer overlaps them. ConnectedEndList and DotsShared are kept as parallel
 * lists on each end.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConnectDots : MonoBehaviour {

    public int DotCount;
    public int NumberOfConnectedDots;
    public List<Transform> ConnectedEndList;
    /// <summary>
    /// Entry i is the number of dots shared with ConnectedEndList[i].
    /// </summary>
    public List<int> DotsShared;
    public Transform TempConnectedEnd;
    /// <summary>
    /// Free dots: set to DotCount at Start, lowered by each link and restored by a reset.
    /// </summary>
    public int AvailableDots;
    public CreatCell parentCell;
    public int OtherAvailableDots;

    protected LayerMask layerDots;

    public Transform HitTransform;
    /// <summary>
    /// The end to link with on the next release; it is cleared once linked.
    /// </summary>
    public Transform transformTBconnected;

    public Transform ParentCell;

    void Start () 
    {
        layerDots = LayerMask.NameToLayer("Dots");
        // The count comes from the child dots, so CreatCell.Start must already have added them; if
        // it has not, the count is 0.
        DotCount = transform.childCount;
        AvailableDots = DotCount;
    }

    public void OnMouseUpX()
    {
        BlackColor(); 
        if(transformTBconnected!=null)
        {
            
            ConnectDots tempConnectDots = transformTBconnected.GetComponent<ConnectDots>();
            if (ConnectedEndList.Contains(transformTBconnected)==false)
            {
                ConnectedEndList.Add(transformTBconnected);
            }
            if(tempConnectDots.ConnectedEndList.Contains(transform)==false)
            {
                tempConnectDots.ConnectedEndList.Add(transform);
            }
            // The smaller free count is shared. If this end has 3 free and the other has 2, this
            // end keeps 1, the other keeps 0, and both DotsShared lists get 2. With 1 and 3, the
            // else branch leaves this end 0 and the other 2.
            if(AvailableDots>= tempConnectDots.AvailableDots)
            {
                AvailableDots -= tempConnectDots.AvailableDots;
                DotsShared.Add(tempConnectDots.AvailableDots);
                tempConnectDots.DotsShared.Add(tempConnectDots.AvailableDots);
                for (int j=0;j<tempConnectDots.AvailableDots;j++)
                {
                    // Each pass reddens child 0 and moves it last, so red dots gather at the end:
                    // o o o sharing 2 becomes o o x, then o x x.
                    transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.red;
                    transformTBconnected.GetChild(0).transform.GetComponent<SpriteRenderer>().color = Color.red;
                    transform.GetChild(0).SetAsLastSibling();
                    transformTBconnected.GetChild(0).SetAsLastSibling();
                }
                // This is set only after the loop, because the loop bound reads it.
                tempConnectDots.AvailableDots = 0;
            }
            else
            {
                tempConnectDots.AvailableDots -= AvailableDots;
                DotsShared.Add(AvailableDots);
                tempConnectDots.DotsShared.Add(AvailableDots);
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
            // Released over no end, so every link of this end is undone.
            ResetThisSideCellDots();
        }
        parentCell.GetComponent<Rigidbody>().isKinematic = true;
        Destroy(gameObject.GetComponent<HingeJoint>());
        gameObject.layer = LayerMask.NameToLayer("Dots");
        CheckIfOtherSideStillConnected();
    }

    public void ResetThisSideCellDots()
    {
        for(int i=0;i<ConnectedEndList.Count;i++)
        {
            ConnectedEndList[i].GetComponent<ConnectDots>().AvailableDots += DotsShared[i];
            ConnectedEndList[i].GetComponent<ConnectDots>().UpdateDotRenderer();
            // The other end's DotsShared entry is removed at this end's index in its
            // ConnectedEndList before that entry goes, which keeps the other end's two lists
            // aligned.
            int sharedIndex = ConnectedEndList[i].GetComponent<ConnectDots>().ConnectedEndList.IndexOf(transform);
            if (sharedIndex >= 0 && sharedIndex < ConnectedEndList[i].GetComponent<ConnectDots>().DotsShared.Count)
            {
                ConnectedEndList[i].GetComponent<ConnectDots>().DotsShared.RemoveAt(sharedIndex);
            }
            ConnectedEndList[i].GetComponent<ConnectDots>().ConnectedEndList.Remove(transform);
        }
        ConnectedEndList.Clear();
        DotsShared.Clear();
        AvailableDots = DotCount;
        UpdateDotRenderer();
    }

    void UpdateDotRenderer()
    {
        // All DotCount dots turn red, then the first AvailableDots turn black: 3 dots with 1 free
        // show as o x x.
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
        GameObject otherEnd;
        // The other end is whichever of the piece's two ends is not this one.
        if(ParentCell.GetComponent<CreatCell>().ActiveObj1 != gameObject)
        {
            otherEnd = ParentCell.GetComponent<CreatCell>().ActiveObj1;
        }
        else
        {
            otherEnd = ParentCell.GetComponent<CreatCell>().ActiveObj2;
        }

        if(otherEnd!=null)
        {
            for (int i = 0; i < otherEnd.GetComponent<ConnectDots>().ConnectedEndList.Count; i++)
            {
                // If the other end's collider no longer overlaps a linked end, all of its links
                // are reset; the reset empties the list, so the loop stops there.
                if (otherEnd.GetComponent<BoxCollider>().bounds.Intersects(otherEnd.GetComponent<ConnectDots>().ConnectedEndList[i].GetComponent<BoxCollider>().bounds)==false)
                {
                    otherEnd.GetComponent<ConnectDots>().ResetThisSideCellDots();
                }
            }
        }
    }

    protected void BlackColor()
    {
        // Without HitTransform nothing changes; dots that are already red, being shared, keep
        // their colour.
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

}
