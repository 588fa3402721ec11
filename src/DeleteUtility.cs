/*
 * Destroys the GameObject carrying this component when deleteObject is called.
 */
using UnityEngine;

public class DeleteUtility : MonoBehaviour
{
    public void deleteObject() {
        Destroy(gameObject);
    }
}
