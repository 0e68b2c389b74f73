/*
 * Moves the object back and forth between PointA and PointB at speed units per second. The first
 * target is PointA, and the target swaps whenever the object comes within 0.1 units of it.
 */
using UnityEngine;

public class Bounce : MonoBehaviour {

  public Transform PointA;
  public Transform PointB;
  public float speed;

  Transform currentPoint;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
    float step = speed * Time.deltaTime;
    
    if (currentPoint == null) {
      currentPoint = PointA;
    }

    if (Vector3.Distance(transform.position, currentPoint.position) < .1) {
      if (currentPoint == PointA) {
        currentPoint = PointB;
      } else {
        currentPoint = PointA;
      }
    }

    transform.position = Vector3.MoveTowards(transform.position, currentPoint.position, step);
  }
}
