// Stand-in for the Unity engine: Transform (parent chain, local and world values), RectTransform and Rect.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public class Transform : Component, IEnumerable {
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();
        Vector3 pos;
        Quaternion rot = Quaternion.identity;
        Vector3 scale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return pos; } set { pos = value; } }
        public Quaternion localRotation { get { return rot; } set { rot = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        public Vector3 localEulerAngles { get { return rot.eulerAngles; } set { rot = Quaternion.Euler(value); } }

        public Vector3 position {
            get { return par is null ? pos : par.TransformPoint(pos); }
            set { pos = par is null ? value : par.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return par is null ? rot : par.rotation * rot; }
            set { rot = par is null ? value : Quaternion.Inverse(par.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return par is null ? scale : Vector3.Scale(par.lossyScale, scale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) {
            Vector3 w = rot * Vector3.Scale(scale, p) + pos;
            return par is null ? w : par.TransformPoint(w);
        }

        public Vector3 InverseTransformPoint(Vector3 p) {
            if (par is not null) p = par.InverseTransformPoint(p);
            return Vector3.Scale(Quaternion.Inverse(rot) * (p - pos), Vector3.Inverse(scale));
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public void Rotate(float xAngle, float yAngle, float zAngle) { rot = rot * Quaternion.Euler(xAngle, yAngle, zAngle); }
        public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z); }
        public void Translate(Vector3 translation) { position += TransformDirection(translation); }

        public Transform parent { get { return par; } set { SetParent(value); } }

        public Transform root {
            get {
                Transform t = this;
                while (t.par is not null) t = t.par;
                return t;
            }
        }

        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }
        public bool IsChildOf(Transform p) {
            for (Transform t = this; t is not null; t = t.par) if (ReferenceEquals(t, p)) return true;
            return false;
        }

        public int GetSiblingIndex() {
            return par is null ? Array.IndexOf(SceneManager.GetRootObjects(), go) : par.kids.IndexOf(this);
        }

        public void SetSiblingIndex(int index) {
            if (par is null) return;
            par.kids.Remove(this);
            par.kids.Insert(Math.Clamp(index, 0, par.kids.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        // Direct children in sibling order; tolerant of children added or removed meanwhile.
        public IEnumerator GetEnumerator() {
            for (int i = 0; i < kids.Count; i++) yield return kids[i];
        }

        public Transform Find(string n) {
            Transform t = this;
            foreach (string part in n.Split('/')) {
                t = t.kids.FirstOrDefault(k => !k.dead && k.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        // Keeps world values by default; the child becomes the last sibling.
        public void SetParent(Transform p, bool worldPositionStays) {
            if (p == null) p = null; // a destroyed parent counts as none
            if (ReferenceEquals(p, par)) return;
            if (p is not null && p.IsChildOf(this)) {
                Debug.LogError("SetParent: " + name + " cannot become a child of its own descendant " + p.name);
                return;
            }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            par?.kids.Remove(this);
            par = p;
            p?.kids.Add(this);
            if (worldPositionStays) {
                position = wp;
                rotation = wr;
                scale = p is null ? ws : Vector3.Scale(ws, Vector3.Inverse(p.lossyScale));
            }
            if (go.activeInHierarchy != was) Engine.RefreshTree(go);
        }

        internal virtual void CopyFrom(Transform t) {
            pos = t.pos;
            rot = t.rot;
            scale = t.scale;
        }
    }

    public sealed class RectTransform : Transform {
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        // No layout here: the anchored position is the local x, y.
        public Vector2 anchoredPosition {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Rect rect { get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); } }

        internal override void CopyFrom(Transform t) {
            base.CopyFrom(t);
            if (t is RectTransform r) {
                m_SizeDelta = r.m_SizeDelta;
                m_AnchorMin = r.m_AnchorMin;
                m_AnchorMax = r.m_AnchorMax;
                m_Pivot = r.m_Pivot;
            }
        }
    }

    [Serializable]
    public struct Rect {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
