/*
 * Tracks objects reported through OnEnter and OnExit. An exit by an object that had entered
 * removes it from both lists. An exit with no enter before it stays in exiters.
 */
using UnityEngine;
using System.Collections.Generic;
	
public class Ramp : MonoBehaviour
{
    private List<GameObject> enterers;
    private List<GameObject> exiters;

    void Awake ()
    {
        enterers = new List<GameObject> ();
        exiters = new List<GameObject> ();
    }
	
	public void OnEnter (GameObject enterer)
    {
        if (!enterers.Contains (enterer)) {
            enterers.Add (enterer);
        }
    }
    public void OnExit (GameObject exiter)
    {
        if (!exiters.Contains (exiter)) {
            exiters.Add (exiter);
        }
        CheckJump (exiter);
    } 

    private void CheckJump (GameObject exiter)
    {
        if (enterers.Contains (exiter)) {
            enterers.Remove (exiter);
            exiters.Remove (exiter);
        }
    }
}
