using UnityEngine;


public enum AndroidCameraImageFormat {
	JPG,
	PNG
}
