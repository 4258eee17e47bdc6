// Stands in for UnityEngine.Transform: the parent/children hierarchy (Find/FindChild with slash
// paths, inactive children included) and local translation·rotation·scale composed into world values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform p;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = new Vector3(1, 1, 1);
		Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

		public Transform parent { get { return p; } set { SetParent(value); } }

		internal Transform Root { get { return P ? p.Root : this; } }
		bool P { get { return (object)p != null; } }

		// The world position, rotation and (approximately) scale stay as they were, as Unity's parent setter does.
		void SetParent(Transform np)
		{
			if (ReferenceEquals(np, p)) return;
			for (Transform t = np; (object)t != null; t = t.p) if (ReferenceEquals(t, this)) return;
			Vector3 wp = position, ws = Lossy();
			Quaternion wr = rotation;
			if (P) p.children.Remove(this);
			p = np;
			if (P) np.children.Add(this);
			position = wp;
			rotation = wr;
			Vector3 ps = P ? np.Lossy() : new Vector3(1, 1, 1);
			ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			Headless.Refresh(go);
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		Vector3 Lossy()
		{
			Vector3 s = P ? p.Lossy() : new Vector3(1, 1, 1);
			return new Vector3(s.x * ls.x, s.y * ls.y, s.z * ls.z);
		}

		public Vector3 position
		{
			get { return P ? p.TransformPoint(lp) : lp; }
			set { lp = P ? p.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return P ? p.rotation * lr : lr; }
			set { lr = P ? Quaternion.Inverse(p.rotation) * value : value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }
		public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }
		public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(lp, lr, ls);
				return P ? p.localToWorldMatrix * m : m;
			}
		}

		public Vector3 TransformPoint(Vector3 v)
		{
			Vector3 l = lp + lr * new Vector3(v.x * ls.x, v.y * ls.y, v.z * ls.z);
			return P ? p.TransformPoint(l) : l;
		}

		public Vector3 InverseTransformPoint(Vector3 v)
		{
			Vector3 l = Quaternion.Inverse(lr) * ((P ? p.InverseTransformPoint(v) : v) - lp);
			return new Vector3(Div(l.x, ls.x), Div(l.y, ls.y), Div(l.z, ls.z));
		}

		public Vector3 TransformDirection(Vector3 v) { return rotation * v; }
		public Vector3 InverseTransformDirection(Vector3 v) { return Quaternion.Inverse(rotation) * v; }

		public void Rotate(Vector3 eulerAngles) { lr = lr * Quaternion.Euler(eulerAngles); }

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

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
