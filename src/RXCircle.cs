/*
 * Holds a circle and tests it for overlap with another circle.
 */
using UnityEngine;

//basic collider data
public class RXCircle {
	
	public RXCircle(Vector2 center, float radius){
		this.center = center;
		this.radius = radius;
		this.radiusSquared = radius*radius;
	}
		
	/// <summary>
	/// Compares squared lengths to avoid a square root; circles that just touch count as
	/// intersecting.
	/// </summary>
	public bool CheckIntersectWithCircle( RXCircle circle ){
		Vector2 delta = circle.center - this.center;
		float radiusSumSquared = (circle.radius+radius)*(circle.radius+radius);
		return delta.sqrMagnitude <= radiusSumSquared;
	}
	
	public Vector2 center;
	public float radius;
	public float radiusSquared;
}
