using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// Searches the whole hierarchy below, depth first.
    /// </summary>
    public static Transform FindDeepChild(this Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            Transform found = child.gameObject.name == name ? child : child.FindDeepChild(name);
            if (found != null)
                return found;
        }
        return null;
    }
}
