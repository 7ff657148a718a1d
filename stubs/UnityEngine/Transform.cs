// Stand-in for Unity's Transform (engine not available here): the parent/child hierarchy with local position,
// rotation and scale; world values are composed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 localScale { get; set; } = Vector3.one;

		public int childCount { get { return children.Count; } }

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if ((object)value == parentTransform)
					return;
				for (Transform p = value; p != null; p = p.parentTransform)
					if (p == this)
					{
						Debug.LogError("A transform can't be parented to itself or its children.");
						return;
					}
				Vector3 p0 = position, s0 = lossyScale;
				Quaternion r0 = rotation;
				if (parentTransform != null)
				{
					gameObject.scene = Root().gameObject.scene;
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
				position = p0;
				rotation = r0;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3(Div(s0.x, ps.x), Div(s0.y, ps.y), Div(s0.z, ps.z));
			}
		}

		static float Div(float a, float b) { return b != 0f ? a / b : a; }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			// This stub multiplies scales axis by axis and ignores rotations. Unity derives
			// lossyScale from the world matrix, so the two differ for a rotated child under a
			// non-uniformly scaled parent.
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 up { get { return rotation * Vector3.up; } }

		internal Transform Root()
		{
			Transform t = this;
			while (t.parentTransform != null)
				t = t.parentTransform;
			return t;
		}

		public Transform Find(string name)
		{
			// As in Unity, a trailing slash ("Armature/Root/Base/") names the same transform.
			Transform at = this;
			foreach (string part in name.Split('/', System.StringSplitOptions.RemoveEmptyEntries))
			{
				Transform next = null;
				foreach (Transform child in at.children)
					if (child.gameObject.name == part)
					{
						next = child;
						break;
					}
				if (next == null)
					return null;
				at = next;
			}
			return at;
		}

		public Transform FindChild(string name) { return Find(name); }

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parentTransform)
				if (t == parent)
					return true;
			return false;
		}

		public Transform GetChild(int index) { return children[index]; }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		/// <summary>
		/// This overload is internal here, while Unity's TransformPoint(Vector3) is public.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = parentTransform == null ? position : parentTransform.InverseTransformPoint(position);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			Vector3 s = localScale;
			return new Vector3(Div(p.x, s.x), Div(p.y, s.y), Div(p.z, s.z));
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f)
				rotation = Quaternion.LookRotation(d);
		}
	}
}
