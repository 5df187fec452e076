/*
 * Holds touch-state fields and two screen-region tests for the displayed model.
 */
using UnityEngine;

public class ModelInteract : MonoBehaviour {
    bool isDownValid = false;
    Vector3 down_pos = Vector3.zero;
    int downIndex = 0;
    Vector3 rotation = Vector3.zero;
    Transform[] trans = new Transform[2];

	void Start () {
        isDownValid = false;
    }

    bool isDownOnModel(Vector3 mouse)
    {
        // Bounds are fractions of the screen, with edges excluded; on a 1000x800 screen a press
        // inside x 450 to 700 and y 200 to 480 counts.
        if (mouse.x > Screen.width * 0.45 && mouse.x < Screen.width * 0.7 && mouse.y > Screen.height * 0.25 && mouse.y < Screen.height * 0.60)
            return true;
        return false;
    }

    bool isDownOnModelMech(Vector3 mouse)
    {
        if (mouse.x > Screen.width * 0.25 && mouse.x < Screen.width * 0.7 && mouse.y > Screen.height * 0.3 && mouse.y < Screen.height * 0.75)
            return true;
        return false;

    }

	void Update () {
	
	}
}
