/*
 * On start, zeroes the manager's level timer and plays the LevelIn animation from its beginning.
 */
using UnityEngine;

public class LevelStart : MonoBehaviour {
    public Manager1 manager; 

    void Start () {
        manager.LevelTimer = 0;
        GetComponent<Animator>().Play("LevelIn",0,0f);
    }

    public void DisableObject () {
        gameObject.SetActive(false);
    }

    void Update () {

    }

}
