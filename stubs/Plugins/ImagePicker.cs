// Stand-in for the Image Video Contact Picker plug-in: browsing the gallery hands back a small blank image through PickerEventListener.onImageLoad on the next frame.
using System;
using UnityEngine;

public class PickerEventListener
{
	public static event Action<string, Texture2D> onImageLoad;
	public static event Action<string> onError;
	public static event Action onCancel;

	internal static void ImageLoaded(string path, Texture2D tex)
	{
		if (onImageLoad != null) onImageLoad(path, tex);
	}
}

namespace ImageVideoContactPicker
{
	public class AndroidPicker
	{
		public static void BrowseImage() { NextFrame.Run(() => PickerEventListener.ImageLoaded("", new Texture2D(2, 2))); }
	}
}
