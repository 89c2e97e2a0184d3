using UnityEngine;
using P31RestKit;

/// <summary>
/// Unity component whose Start and Update hooks contain no code.
/// </summary>
public class AdAllocationsApi: MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
