using UnityEngine;

public class SpinY : MonoBehaviour {

    public float rotationSpeed;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Degrees per second around local Y, independent of frame rate.
        transform.Rotate(0, Time.deltaTime * rotationSpeed, 0, Space.Self);
	}
}
