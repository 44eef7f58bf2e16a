/*
 * Pressing hinges the end to its cell's rigidbody and makes the cell non-kinematic; dragging sets
 * a flag that Update uses to pin the end to the mouse; release clears the flag and calls the
 * inherited OnMouseUpX. While dragging, Update raycasts into layerDots and keeps
 * transformTBconnected on the hovered end only while both ends have AvailableDots above zero,
 * calling BlackColor when the hover ends.
 */
using UnityEngine;

/// <summary>
/// The draggable end: it follows the mouse, lights the free dots of the end under it green, and on
/// release shares its dots with that end through OnMouseUpX.
/// </summary>
public class DotsSc : ConnectDots {

    Vector3 WorldPos;
    Vector3 WorldHitPos;

    bool DragLock = false;

    bool ColorLock = false;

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
        DragLock = true;
    }

    void OnMouseUp()
    {
        DragLock = false;
        OnMouseUpX();
    }

        void Update()
        {
            if (DragLock == true)
            {
                WorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                WorldPos = new Vector3(WorldPos.x, WorldPos.y, 0);
                // The end jumps straight to the mouse each frame, with no easing.
                transform.position = WorldPos;

                WorldHitPos = new Vector3(WorldPos.x, WorldPos.y, -0.5f);
                RaycastHit hit;
                // The ray runs from z -0.5 for 2.5 units along +z, masked by layerDots.
                if (Physics.Raycast(WorldHitPos, Vector3.forward, out hit, 2.5f, 1 << layerDots))
                {
                    // Moving straight from one end onto another ends the old hover first, as a miss
                    // would.
                    if ((ColorLock == true) & (hit.transform != HitTransform))
                    {
                        transformTBconnected = null;
                        BlackColor();
                        ColorLock = false;
                    }
                    // Stored on every hit, so the next frame can tell when the ray has moved to
                    // another end.
                    HitTransform = hit.transform;
                    // ColorLock limits the highlight to once per hover, and dots already red keep
                    // their colour.
                    if ((ColorLock == false) & (hit.transform.GetComponent<ConnectDots>().AvailableDots > 0) & (AvailableDots > 0))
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
                        BlackColor();
                        ColorLock = false;
                    }
                }
            }
        }
}
