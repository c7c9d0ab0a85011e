/*
 * Puts the attached Rigidbody to sleep as soon as the object awakes.
 */
using UnityEngine;

public class tabelloneSleeps : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Rigidbody>().Sleep();
    }
}
