using UnityEngine;

public class BoatPoint : MonoBehaviour {

  // Use this for initialization
  void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

  /// <summary>
  /// Editor-only marker: a translucent magenta sphere of radius 5 at this point.
  /// </summary>
  private void OnDrawGizmos() {
    Vector3 pos = transform.position;
    Gizmos.color = new Color(1, 0, 1, 0.25f);
    Gizmos.DrawSphere(pos, 5f);
  }
}
