/*
 * Logs a message each time another collider enters this trigger.
 */
using UnityEngine;

public class ColliderTriggerTest : MonoBehaviour {
     void OnTriggerEnter(Collider other) {
        Debug.Log("OnTriggerEnter");
     }
}
