// Stand-in for the Unity engine: Transform (hierarchy and local/world position, rotation, scale).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		Vector3 mPosition = Vector3.zero, mScale = Vector3.one;
		Quaternion mRotation = Quaternion.identity;
		Transform mParent;
		readonly List<Transform> mChildren = new List<Transform>();

		internal Transform() { }

		internal List<Transform> Children() { return new List<Transform>(mChildren); }

		public Transform parent { get { return mParent; } set { SetParent(value); } }
		public Transform root { get { return mParent == null ? this : mParent.root; } }
		public int childCount { get { return mChildren.Count; } }
		/// <summary>
		/// Indexes the child list directly, so an index out of range throws
		/// ArgumentOutOfRangeException here, where Unity throws a UnityException saying the
		/// transform child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return mChildren[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == mParent) return;
			GameObject go = gameObject;
			bool was = go.Live;
			Vector3 pos = Vector3.zero, scale = Vector3.one;
			Quaternion rot = Quaternion.identity;
			if (worldPositionStays) { pos = position; scale = lossyScale; rot = rotation; }
			if (mParent != null) mParent.mChildren.Remove(this);
			mParent = p;
			if (p != null) p.mChildren.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				mScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			LifeCycle.Sync(go, was);
		}

		public void DetachChildren()
		{
			foreach (Transform t in Children()) t.parent = null;
		}

		public Vector3 localPosition { get { return mPosition; } set { mPosition = value; } }
		public Quaternion localRotation { get { return mRotation; } set { mRotation = value; } }
		public Vector3 localScale { get { return mScale; } set { mScale = value; } }

		public Vector3 position
		{
			get { return mParent == null ? mPosition : mParent.TransformPoint(mPosition); }
			set { mPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return mParent == null ? mRotation : mParent.rotation * mRotation; }
			set { mRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies the local scales down the hierarchy axis by axis and ignores rotation,
		/// whereas Unity takes the value from the world matrix, so the two differ under rotated,
		/// non-uniformly scaled parents.
		/// </summary>
		public Vector3 lossyScale
		{
			get
			{
				Vector3 p = mParent == null ? Vector3.one : mParent.lossyScale;
				return Vector3.Scale(p, mScale);
			}
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = mRotation * Vector3.Scale(p, mScale) + mPosition;
			return mParent == null ? v : mParent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (mParent != null) p = mParent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(mRotation) * (p - mPosition);
			return new Vector3(Div(v.x, mScale.x), Div(v.y, mScale.y), Div(v.z, mScale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
	}
}
