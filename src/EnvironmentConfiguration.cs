/*
 * A ScriptableObject asset holding two integer starting values, for coins and gems.
 */
using UnityEngine;

public class EnvironmentConfiguration : ScriptableObject {
    public int startCoinsValue;
    public int startGemsValue;
}
