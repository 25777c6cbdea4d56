/*
 * Keeps the attached GameObject alive across scene loads.
 */
using UnityEngine;

public class ComponentDontDestroy : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
