/*
 * Unity component for a route waypoint, treated as a point or a line depending on its scale. Type
 * selects the behavior of AlignPosition and DistanceFromPoint2D. Line distance uses the cached end
 * points and ClosestPointOnLine, while point distance uses the position, both in the XZ plane.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaypointScript : MonoBehaviour {

	public float Angle;
  public float Speed = 30;
  public ActionTypes ActionType;
	public CameraPresetTypes CameraPresetType;
	public WaypointRoles waypointRole;

	protected List<Vector3> _lineEndPoints;

	public Vector3 Position { get { return this.gameObject.transform.position; } }

	/// <summary>
	/// Turns world forward by Angle degrees around the vertical axis; Angle 90 gives (1, 0, 0).
	/// </summary>
	public Vector3 Forward {
		get {
			Quaternion rotation = Quaternion.Euler(0, Angle, 0);
			return rotation * Vector3.forward;
		}
	}

	public Vector3 AlignPosition {
		get {
			if (Type == WaypointTypes.Point) {
				return transform.TransformPoint(5, 0, 0);
			} else {
				return transform.TransformPoint(30, 0, 0);
			}
		}
	}

	public List<Vector3> LineEndPoints {
		get {
			// End points are computed once from the transform and cached, so a later move or
			// rotation is not reflected.
			if (_lineEndPoints == null) {
				Vector3 lineEndPoint1 = transform.TransformPoint (0, 0, 0.5f);
				Vector3 lineEndPoint2 = transform.TransformPoint (0, 0, -0.5f);
				_lineEndPoints = new List<Vector3> ();
				_lineEndPoints.Add (lineEndPoint1);
				_lineEndPoints.Add (lineEndPoint2);
			}
			return _lineEndPoints;
		}
	}



	public double DistanceFromPoint2D (Vector3 point) {
		Vector2 point2d = new Vector2 (point.x, point.z);
		Vector2 vertex1, vertex2;
		switch (Type) {
		case WaypointTypes.Line:
			Vector2 lineEndPoint1 = LineEndPoints [0];
			vertex1 = new Vector2 (lineEndPoint1.x, LineEndPoints [0].z);
			Vector2 lineEndPoint2 = LineEndPoints [1];
			vertex2 = new Vector2 (lineEndPoint2.x, LineEndPoints [1].z);
			Vector2 closestPointOnLine = ClosestPointOnLine (vertex1, vertex2, point2d);
			return Vector2.Distance (point2d, closestPointOnLine);
		case WaypointTypes.Point:
			Vector3 currentPointPosition = Position;
			var waypointPoint2d = new Vector2 (currentPointPosition.x, Position.z);
			return Vector2.Distance (point2d, waypointPoint2d);
		}
		throw new System.InvalidOperationException ();
	}

	/// <summary>
	/// Local X or Z scale above Y makes a line: (10, 1, 1) is a Line, and (1, 1, 1) is a Point.
	/// </summary>
	public WaypointTypes Type { get { return transform.localScale.x > transform.localScale.y || transform.localScale.z > transform.localScale.y ? WaypointTypes.Line : WaypointTypes.Point; } }

	public int Number { 
		get { 
			// Waypoint12 gives 12 and a bare Waypoint gives -1, while non-numeric leftovers make
			// int.Parse throw.
			var numberString = name.Replace ("Waypoint", string.Empty);
			if (numberString.Length > 0) {
				return int.Parse (numberString);
			}
			return -1;
		}
	}

	public override string ToString () {
		return string.Format ("[Waypoint: Position={0} Type={1} Speed={2} ActionType={3} CameraPresetType={4}]", Position, Type, Speed, ActionType, CameraPresetType);
	}

	/// <summary>
	/// Projects Point onto segment a-b, returning a when the projection falls before a and b when
	/// it passes b.
	/// </summary>
	private Vector2 ClosestPointOnLine(Vector2 a, Vector2 b, Vector2 Point) {
		Vector2 AB = Point - a;
		Vector2 AC = (b - a);
		AC.Normalize ();
		float LineLen = (b - a).magnitude;
		float dot = Vector2.Dot (AC, AB);
		if (dot < 0f)
			return a;
		if (dot > LineLen)
			return b;
		AC *= dot;
		return a + AC;
	}
}
