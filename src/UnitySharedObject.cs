/*
 * Finds the scene GameObject named after this type's full name, creating one with this component
 * when none exists, and returns the component.
 */
using UnityEngine;

internal class UnitySharedObject : MonoBehaviour
{
    public static UnitySharedObject GetSharedObject()
    {
        GameObject gameObject = GameObject.Find(typeof(UnitySharedObject).FullName);
        if (null == gameObject)
        {
            gameObject = new GameObject(typeof(UnitySharedObject).FullName, typeof(UnitySharedObject));
        }

        return gameObject.GetComponent<UnitySharedObject>();
    }
}
