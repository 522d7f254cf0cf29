using UnityEngine;

public static class UndoRecorder {
    public static void Record(Object o) {
#if UNITY_EDITOR
        UnityEditor.Undo.RecordObject(o, "Snap to lane");
#endif
    }

    public static void DirtMe(Object o) {
#if UNITY_EDITOR
        UnityEditor.EditorUtility.SetDirty(o);
#endif
    }
}
