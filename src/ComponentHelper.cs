/*
 * Returns the T component of the named scene object, or logs an error and returns null if no
 * object matches.
 */
using UnityEngine;

public static class ComponentHelper
{
    public static T GetGameObjectComponent<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        if (go)
        {
            return go.GetComponent<T>();
        }
        Debug.LogError(name + " Not Found");
        return null;

    }
}
