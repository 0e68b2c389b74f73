/*
 * Marks a road turn point for cars. Start gives it a static, non-trigger 8×128×8 box collider on
 * the "TurnPoint" layer. GetTurn picks one of its two directions at random, and gizmos draw both
 * directions in the editor.
 */
using TMPro;
using UnityEngine;

public class CarPoint : MonoBehaviour
{
	public enum Direction
	{
		None,
		North,
		East,
		South,
		West
	}

	public Direction dir1;

	public Direction dir2;

	public float pitch;

	private void Start()
	{
		BoxCollider boxCollider = base.gameObject.AddComponent<BoxCollider>();
		base.gameObject.isStatic = true;
		boxCollider.size = new Vector3(8f, 128f, 8f);
		base.gameObject.layer = LayerMask.NameToLayer("TurnPoint");
		boxCollider.isTrigger = false;
	}

	private void Update()
	{
	}

	public Direction GetTurn()
	{
		// If the random pick is None, the method returns dir1 instead. A point with only dir1 set
		// therefore always returns dir1, while a None dir1 can still be returned.
		Direction direction = (!RXRandom.Bool()) ? dir2 : dir1;
		if (direction == Direction.None)
		{
			return dir1;
		}
		return direction;
	}

	public Vector3 vectorFromDir(Direction d)
	{
		// None maps to the zero vector, so its gizmo ray has no length.
		Vector3 vector = Vector3.zero;
		switch (d)
		{
		case Direction.North:
			vector = Vector3.forward;
			break;
		case Direction.South:
			vector = Vector3.back;
			break;
		case Direction.East:
			vector = Vector3.right;
			break;
		case Direction.West:
			vector = Vector3.left;
			break;
		}
		return vector;
	}

	private void OnDrawGizmos()
	{
		Vector3 position = base.transform.position;
		position.y += 1f;
		Gizmos.color = Color.red;
		// TransformDirection applies the point's rotation, so North means local forward. The
		// length of 4 reaches the edge of the 8-unit cube.
		Vector3 direction = base.transform.TransformDirection(vectorFromDir(dir1)) * 4f;
		Gizmos.DrawRay(position, direction);
		Gizmos.color = Color.blue;
		direction = base.transform.TransformDirection(vectorFromDir(dir2)) * 4f;
		Gizmos.DrawRay(position, direction);
		Gizmos.color = new Color(1f, 0f, 1f, 0.25f);
		Gizmos.DrawCube(position, new Vector3(8f, 8f, 8f));
	}
}
