// Stand-in for the Unity engine: Transform (parent chain, local and world values) and RectTransform.
using System.Collections;
using System.Collections.Generic;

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
            get { return par is null ? pos : par.World(pos); }
            set { pos = par is null ? value : par.Local(value); }
        }

        public Quaternion rotation {
            get { return par is null ? rot : par.rotation * rot; }
            set { rot = par is null ? value : Quaternion.Inverse(par.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public void Rotate(float xAngle, float yAngle, float zAngle) { rot = rot * Quaternion.Euler(xAngle, yAngle, zAngle); }

        Vector3 LossyScale { get { return par is null ? scale : Vector3.Scale(par.LossyScale, scale); } }

        Vector3 World(Vector3 p) {
            Vector3 w = rot * Vector3.Scale(scale, p) + pos;
            return par is null ? w : par.World(w);
        }

        Vector3 Local(Vector3 p) {
            if (par is not null) p = par.Local(p);
            return Vector3.Scale(Quaternion.Inverse(rot) * (p - pos), Vector3.Inverse(scale));
        }

        public Transform parent { get { return par; } set { SetParent(value); } }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }

        // Direct children in sibling order; tolerant of children added or removed meanwhile.
        public IEnumerator GetEnumerator() {
            for (int i = 0; i < kids.Count; i++) yield return kids[i];
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        // Keeps world values by default; the child becomes the last sibling.
        public void SetParent(Transform p, bool worldPositionStays) {
            if (ReferenceEquals(p, par)) return;
            Vector3 wp = position, ws = LossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            par?.kids.Remove(this);
            par = p;
            p?.kids.Add(this);
            if (worldPositionStays) {
                position = wp;
                rotation = wr;
                scale = p is null ? ws : Vector3.Scale(ws, Vector3.Inverse(p.LossyScale));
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
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        // No layout here: the anchored position is the local x, y.
        public Vector2 anchoredPosition {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        internal override void CopyFrom(Transform t) {
            base.CopyFrom(t);
            if (t is RectTransform r) sizeDelta = r.sizeDelta;
        }
    }
}
