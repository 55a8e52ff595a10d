/*
 * Instance searches the scene on every read, inactive objects included, and gives null when no
 * such component exists.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance => FindObjectOfType<T>(includeInactive: true);
}
