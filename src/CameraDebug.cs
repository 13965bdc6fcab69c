/*
 * Stops forcing the main camera to render into a texture at start.
 */
using UnityEngine;

public class CameraDebug : MonoBehaviour {
	void Start () {
		Camera.main.forceIntoRenderTexture = false;
	}
}
