/*
 * Turns a server error code string into a localized confirm popup. Codes are matched against the
 * enum's names, and unknown codes are ignored. Some codes quit the application when the popup is
 * confirmed.
 */
using UnityEngine;
using System;
using Helper;

public class ErrorHandler
{
	public enum ErrorCode
	{
		ER0010,//Invaild argument 
		ER0011,//FOUL WORD
		ER0020,//storage (unknown error)
		ER0030,//invalid token
		ER0040,//duplicate requestId ( in my opinion, internal error not occur user.)
		ER0051,//already room exist
		ER0052,//Cant find Room
		ER0053,//same room join
		ER0054 //room full
	}
	int errorCodeCount = 0;
	public ErrorHandler()
	{
		// The enum values run 0 to count - 1 in order, so ErrorHandling can cast each index
		// straight back to a code.
		errorCodeCount = Enum.GetValues(typeof(ErrorCode)).Length;
	}

	public void ErrorHandling(string errCode)
	{
		for(int i = 0; i < errorCodeCount; i++)
		{
			if(errCode == ((ErrorCode)i).ToString())
			{
				ShowPopup((ErrorCode)i);
				return;
			}
		}
	}

	void ShowPopup(ErrorCode errorCode)
	{
		// Relies on declaration order: ER0010, ER0020, ER0030 and ER0040 quit the app on confirm.
		// ER0011 and the room codes ER0051 to ER0054 only close the popup.
		bool IsTerminateApp = 	errorCode != ErrorCode.ER0011 && errorCode <= ErrorCode.ER0040;
		ShowPopup(GetErrorExplain(errorCode), null, IsTerminateApp);
	}

	void ShowPopup(string text, string title = null, bool isTerminateApp = false)
	{
		EventDelegate.Callback callback = null;

		if(title == null) title = ISingleton<LanguageTable>.Inst.Get("popup:error_title");
		if(isTerminateApp)
		{
			// Without this callback the confirm button only closes the popup.
			callback = () => Application.Quit();
		} 

		PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
		{
			strTitle = title,
			strDescription = text,
			callbackConfirm = callback,
		};
		PopupSelect.OPEN(param);
	}

	string GetErrorExplain(ErrorCode errorCode)
	{
		switch(errorCode)
		{
		case ErrorCode.ER0010:
			return ISingleton<LanguageTable>.Inst.Get("popup:err_invalid_argument");
		case ErrorCode.ER0011:
			return ISingleton<LanguageTable>.Inst.Get("popup:err_contain_bad_word");
		case ErrorCode.ER0020:
			return ISingleton<LanguageTable>.Inst.Get("popup:err_storages");
		case ErrorCode.ER0030:
			return ISingleton<LanguageTable>.Inst.Get("popup:err_invalid_token");
		case ErrorCode.ER0040:
			return ISingleton<LanguageTable>.Inst.Get("popup:err_duplicate_request_id");
		case ErrorCode.ER0051:
			return ISingleton<LanguageTable>.Inst.Get("popup:err_already_room_exist");
		case ErrorCode.ER0052:
			return ISingleton<LanguageTable>.Inst.Get("popup:err_cant_find_room");
		case ErrorCode.ER0053:
			return ISingleton<LanguageTable>.Inst.Get("popup:err_same_room_join");
		case ErrorCode.ER0054:
			return ISingleton<LanguageTable>.Inst.Get("popup:err_room_full");
		// No enum value reaches here, so an empty string is only a fallback.
		default :
			return string.Empty;
		}
			
	}
}
