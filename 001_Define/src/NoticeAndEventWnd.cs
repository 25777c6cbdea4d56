/*
 * Notice/event window: shows the notice's image; tapping the image opens its link. Closing
 * destroys the window and tells the caller, which then shows the next scheduled popup.
 */
using UnityEngine;
using System;
using Lobby;

namespace Popup
{
	public class NoticeAndEventWnd : MonoBehaviour
	{
		public UITexture texImage;

		private NoticeAndEventController.PopupData data;
		private Action onClose;

		public void Show(NoticeAndEventController.PopupData data, Action onClose)
		{
			this.data = data;
			this.onClose = onClose;
			gameObject.SetActive(true);
			TextureCacheManager.Inst.Attach(texImage, data.images, texImage.width, texImage.height, FilterMode.Bilinear);
			BackButtonController.Inst.Register(this, OnClick_Close);
		}

		public void OnClick_Image()
		{
			if (string.IsNullOrEmpty(data.link) == false)
				Application.OpenURL(data.link);
		}

		public void OnClick_Close()
		{
			BackButtonController.Inst.Unregister(this);
			Destroy(gameObject);
			if (onClose != null)
				onClose();
		}
	}
}
