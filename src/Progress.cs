using UnityEngine;

public class Progress : MonoBehaviour {
	public GameObject fill;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// p of 1 gives x scale 10, matching y and z.
	/// </summary>
	public void SetProgress(float p) {		
		fill.transform.localScale = new Vector3(p * 10f, 10, 10);
	}
}
