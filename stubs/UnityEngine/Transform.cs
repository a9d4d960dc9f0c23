// Stand-in for the Unity engine's Transform and RectTransform: the hierarchy, local and world position,
// rotation and scale, and the lookups by name and path (a missing child is a blank placeholder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only Self here; Unity's Space also has World.
	/// </summary>
	public enum Space { Self }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		// A placeholder child knows the parent it was looked up under, without being one of its children.
		internal Transform parentOnly;
		public Transform parent
		{
			get { return _parent ?? parentOnly; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			// Under a placeholder, a real object leaves the scene's hierarchy and only knows that parent.
			bool under = (object)p != null && p.placeholder && !placeholder;
			if (_parent == p || under && parentOnly == p) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			bool was = gameObject.activeInHierarchy;
			if (_parent != null) _parent.children.Remove(this);
			else Engine.RemoveRoot(gameObject);
			_parent = under ? null : p;
			parentOnly = under ? p : null;
			if (_parent != null) p.children.Add(this);
			else if (!under) Engine.AddRoot(gameObject);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool now = gameObject.activeInHierarchy;
			if (was != now) Engine.ActiveChanged(gameObject, now);
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public int childCount { get { return children.Count; } }
		public int GetChildCount() { return children.Count; }
		public Transform GetChild(int index)
		{
			if (index >= 0 && index < children.Count) return children[index];
			// An index out of range gives a blank placeholder child here, unlike Unity, which
			// throws.
			return Placeholders.ChildFor(this, "#" + index);
		}
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		internal Transform FindReal(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				if (part == "") continue;
				if (part == "..") { t = t._parent; if (t == null) return null; continue; }
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		// A part of the path that isn't there is a placeholder, and so is all below it: "a/b" then "c" is "a/b/c".
		public Transform Find(string name)
		{
			// A missing part never gives null here, unlike Unity's Find, which returns null.
			Transform t = this;
			foreach (var part in name.Split('/'))
			{
				if (part == "") continue;
				Transform next = part == ".." ? t.parent : t.children.FirstOrDefault(c => c.name == part);
				t = (object)next != null ? next : Placeholders.ChildFor(t, part);
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		public bool IsChildOf(Transform p) { for (var t = this; (object)t != null; t = t.parent) if (ReferenceEquals(t, p)) return true; return false; }
		/// <summary>
		/// A root gives 0 here; Unity gives its index among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// A root keeps its place here; Unity reorders it among the scene's roots.
			if (_parent == null) return;
			_parent.children.Remove(this);
			_parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
		}

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 lossyScale
		{
			get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = rotation * Vector3.Scale(lossyScale, p);
			return position + v;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(Vector3 euler, Space space)
		{
			if (space == Space.Self) localRotation = localRotation * Quaternion.Euler(euler);
			else rotation = Quaternion.Euler(euler) * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 target) { rotation = Quaternion.LookRotation(target - position); }
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		/// <summary>
		/// Only sizeDelta and pivot are used; Unity's rect also grows with the parent's size when
		/// the anchors are apart.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
	}
}
