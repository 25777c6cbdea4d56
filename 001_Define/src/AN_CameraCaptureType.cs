/*
 * Names the two image sizes a camera capture request can ask for.
 */
using UnityEngine;

public enum AN_CameraCaptureType {
		Thumbnail,
		FullSizePhoto,
}
