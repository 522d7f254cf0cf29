using UnityEngine;

// Read-only in the inspector; the drawer is editor code, not part of the game.
public class DisableEditAttribute : PropertyAttribute {
}
