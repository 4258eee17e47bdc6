namespace NativeDialogModes
{
	public enum eModes
	{
		WEBVIEW_DIALOG_MODE = 0,
		/// <summary>
		/// Takes the value 1 implicitly.
		/// </summary>
		FAST_APP_SWITCH_SHARE_DIALOG
	}
}
