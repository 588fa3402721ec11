using UnityEngine;

/// <summary>
/// Empty component; it adds no behaviour beyond being attachable to a camera object.
/// </summary>
public class LevelCamera : MonoBehaviour {

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
}
