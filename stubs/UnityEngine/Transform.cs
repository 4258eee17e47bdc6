// Stands in for UnityEngine.Transform: the parent/children hierarchy (Find/FindChild with slash
// paths, inactive children included) and local translation·rotation·scale composed into world values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos, localScl = new Vector3(1, 1, 1);
		Quaternion localRot = Quaternion.identity;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }

		internal Transform Root { get { return HasParent ? parentTransform.Root : this; } }
		bool HasParent { get { return (object)parentTransform != null; } }

		// The world position, rotation and (approximately) scale stay as they were, as Unity's parent setter does.
		void SetParent(Transform np)
		{
			if (ReferenceEquals(np, parentTransform)) return;
			for (Transform t = np; (object)t != null; t = t.parentTransform) if (ReferenceEquals(t, this)) return;
			Vector3 wp = position, ws = Lossy();
			Quaternion wr = rotation;
			if (HasParent) parentTransform.children.Remove(this);
			parentTransform = np;
			if (HasParent) np.children.Add(this);
			position = wp;
			rotation = wr;
			Vector3 ps = HasParent ? np.Lossy() : new Vector3(1, 1, 1);
			localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			Headless.Refresh(go);
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		Vector3 Lossy()
		{
			Vector3 s = HasParent ? parentTransform.Lossy() : new Vector3(1, 1, 1);
			return new Vector3(s.x * localScl.x, s.y * localScl.y, s.z * localScl.z);
		}

		public Vector3 position
		{
			get { return HasParent ? parentTransform.TransformPoint(localPos) : localPos; }
			set { localPos = HasParent ? parentTransform.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return HasParent ? parentTransform.rotation * localRot : localRot; }
			set { localRot = HasParent ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }
		public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }
		public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPos, localRot, localScl);
				return HasParent ? parentTransform.localToWorldMatrix * m : m;
			}
		}

		public Vector3 TransformPoint(Vector3 v)
		{
			Vector3 l = localPos + localRot * new Vector3(v.x * localScl.x, v.y * localScl.y, v.z * localScl.z);
			return HasParent ? parentTransform.TransformPoint(l) : l;
		}

		public Vector3 InverseTransformPoint(Vector3 v)
		{
			Vector3 l = Quaternion.Inverse(localRot) * ((HasParent ? parentTransform.InverseTransformPoint(v) : v) - localPos);
			return new Vector3(Div(l.x, localScl.x), Div(l.y, localScl.y), Div(l.z, localScl.z));
		}

		public Vector3 TransformDirection(Vector3 v) { return rotation * v; }
		public Vector3 InverseTransformDirection(Vector3 v) { return Quaternion.Inverse(rotation) * v; }

		public void Rotate(Vector3 eulerAngles) { localRot = localRot * Quaternion.Euler(eulerAngles); }

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public void DetachChildren() { foreach (Transform c in children.ToArray()) c.parent = null; }

		/// <summary>Direct child by name, or a slash path of names ("a/b/c"); inactive children are found too.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform f = null;
				foreach (Transform c in t.children) if (c.go.name == part) { f = c; break; }
				if ((object)f == null) return null;
				t = f;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		/// <summary>
		/// Enumerates a copy of the child list taken at the call, so reparenting during the loop
		/// still visits every child. Unity walks the live list by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
