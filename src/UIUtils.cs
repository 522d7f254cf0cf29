/*
 * Helpers to empty a UI container and fill it with prefab copies.
 */
using UnityEngine;

public static class UIUtils {
    public static void ClearContainer(RectTransform container) {
        foreach (Transform child in container) {
            Object.Destroy(child.gameObject);
        }
    }

    public static RectTransform InstantiateItem(RectTransform prefab, RectTransform container) {
        RectTransform item = Object.Instantiate(prefab);
        item.SetParent(container);
        // SetParent keeps the world position by default, so scale and local position are reset
        // after it.
        item.localScale = Vector3.one;
        item.localPosition = Vector3.zero;
        return item;
    }
}
