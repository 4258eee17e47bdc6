/*
 * Holds the data and logic for modal dialogs. DataObject is a string-keyed bag of loosely typed
 * values with a dirty flag, saved to and loaded from PlayerPrefs as JSON. UIDialogParams carries a
 * dialog's text, button count and labels, target and callback method names. UIDialog receives its
 * params from UIManager.ShowPopup before RefreshContents. It then lays out its buttons and pushes
 * the shared input counter, and on a click it closes the popup and calls the named method;
 * OnClosing pops the counter and drops the params.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;


public class DataObject
{
	private Dictionary<string, object> _context;
	private bool _dirty;

	public DataObject()
	{
		_context = new Dictionary<string, object>(50);
		_dirty = false;
	}

	public void SetString(string key, string val ) { setKeyVal(key, val); }
	public void SetBool	(string key, bool val)     { setKeyVal(key, val); }
	public void SetFloat(string key, float val)  { setKeyVal(key, val); }
	public void SetInt(string key, int val)      { setKeyVal(key, val); }
	public void SetLong(string key, long val)      { setKeyVal(key, val); }
	public void SetObject(string key, object val) { setKeyVal(key, val); }
	
	public void RemoveKey(string key){
		_context.Remove(key);
		_dirty = true;
	}
	
	public bool IsDirty() { return _dirty; }
	
	/// <summary>
	/// Missing keys and null values give null; anything else is converted with ToString.
	/// </summary>
	public string GetString(string key){
		if(_context.ContainsKey(key)&&_context[key] != null){
			return _context[key].ToString();
		}else{
			return null;
		}
	}

	/// <summary>
	/// Missing keys give 0; stored values go through Convert, which throws for values it cannot
	/// convert, such as non-numeric text.
	/// </summary>
	public float GetFloat(string key){		
		if(_context.ContainsKey(key))
			return Convert.ToSingle(_context[key]);
		else
			return 0;

	}
	
	public bool GetBool(string key){
		if(_context.ContainsKey(key))
			return Convert.ToBoolean(_context[key]);
		else
			return false;
	}
	
	public int GetInt(string key){
		
		
		if(_context.ContainsKey(key))
			return Convert.ToInt32(_context[key]);
		else
			return 0;
	}
	
	public long GetLong(string key){
		
		
		if(_context.ContainsKey(key))
			return Convert.ToInt64(_context[key]);
		else
			return 0;
	}
	
	public object GetObject(string key){
		if(_context.ContainsKey(key))
			return _context[key];
		else
			return null;
	}
	
	/// <summary>
	/// Returns null both for a missing key and for a value of another type.
	/// </summary>
	public T GetObject<T>(string key) where T : class{
		if(_context.ContainsKey(key))
			return _context[key] as T;
		else
			return null;
	}

	public bool HasKey(string key){
		return _context.ContainsKey(key);
	}

    public Dictionary<string, object>.Enumerator GetEnumerator()
    {
        return _context.GetEnumerator();
    }

	/// <summary>
	/// Unlike RemoveKey and the setters, Clear leaves the dirty flag as it was.
	/// </summary>
	public void Clear(){
		_context.Clear();
	}
	
	public void SaveToPrefs(string key){
		string dataJSON = BC_Json.op.Serialize(_context);
		PlayerPrefs.SetString(key, dataJSON);
		_dirty = false;
	}
	
	/// <summary>
	/// An absent or empty entry keeps the current contents, but the dirty flag is cleared either
	/// way.
	/// </summary>
	public void LoadFromPref(string key){
		string dataJSON = PlayerPrefs.GetString(key, null);
		if(!string.IsNullOrEmpty(dataJSON))
			_context = BC_JsonExtensions.ObjectFromJson(dataJSON);
		_dirty = false;
	}
	
	void setKeyVal(string key, object val){
		if(!_context.ContainsKey(key))
			_context.Add(key, val);
		else
			_context[key] = val;
		
		_dirty = true;
	}
}
public class UIDialogParams {
	public string onBtn1Cbk;
	public string onBtn2Cbk;
	public string btn1Action;
	public string btn2Action;
	public string message;
	public object target;
	public string onCancelCallback;
	public string onClosedCallback;
	public int numButtons;
	public bool showOwnedBG;

	public bool showCancelButton;

	/// <summary>
	/// Zero buttons make UIDialog use the whole dialog as the click target; button labels are not
	/// reset here.
	/// </summary>
	public void InitializeAlert(string dialogMessage, bool showBG = false) {
		showCancelButton = true;
		message = dialogMessage;
		target = null;
		showOwnedBG = showBG;
		onBtn1Cbk = null;
		onBtn2Cbk = null;
		onCancelCallback = null;
		onClosedCallback = null;
		numButtons = 0;
	}
	public void InitializeAction(string dialogMessage, string action, object receiver, string OnConfirm, string OnCancel) {
		showCancelButton = true;
		message = dialogMessage;
		btn1Action = action;
		btn2Action = null;
		target = receiver;
		showOwnedBG = false;
		onBtn1Cbk = OnConfirm;
		onBtn2Cbk = null;
		onCancelCallback = OnCancel;
		onClosedCallback = null;
		numButtons = 1;
	}
	public void InitializeOption(string dialogMessage, string txt_opt1, string txt_opt2, object receiver, string OnOpt1, string OnOpt2) {
		showCancelButton = true;
		message = dialogMessage;
		btn1Action = txt_opt1;
		btn2Action = txt_opt2;
		target = receiver;
		showOwnedBG = false;
		onBtn1Cbk = OnOpt1;
		onBtn2Cbk = OnOpt2;
		onCancelCallback = null;
		onClosedCallback = null;
		numButtons = 2;
	}
}
public class UIDialog : MonoBehaviour {
	private UIDialogParams mParams;
	
	public UILabel text;
	public GameObject btnCancel;
	public GameObject btn1;
	public GameObject btn2;

	private bool started = false;
	private bool destroyOnClose = false;
	private bool shown = false;

	public void SetParams(UIDialogParams dialogParams) {
		mParams = dialogParams;
	}
	
	public bool DestroyOnClose {
		get { return destroyOnClose; }
		set { destroyOnClose = value; }
	}

	// Use this for initialization
	void Start () {
		started = true;
		RefreshContents ();
	}


	/// <summary>
	/// Both Start and UIManager's RefreshContents message call this. On the first show the message
	/// arrives right after activation, before Start has run, so Start does the work; on later shows
	/// Start is already done and the message does it. shown keeps the input counter from being
	/// pushed twice.
	/// </summary>
	void RefreshContents() {
		if (!started || mParams == null || shown)
			return;

		UIManager.Instance.InputControl.Push ();
		SetupDialogContents ();
		shown = true;
	}
	
	void SetupDialogContents() {
		UITools.SetLabelText (text, mParams.message);
		
		if (mParams.showCancelButton) {
			btnCancel.SetActive (true);
			UIEventListener.Get(btnCancel).onClick = OnCancel;
		} else {
			btnCancel.SetActive (false);
		}
		
		// With no buttons, a tap anywhere on the dialog goes to OnBtn and closes it.
		if (mParams.numButtons == 0) {
			if(btn1 != null){
				btn1.SetActive (false);
				UIEventListener.Get(btn1).onClick = null;
			}
			if(btn2 != null){
				btn2.SetActive (false);
				UIEventListener.Get(btn2).onClick = null;
			}
			UIEventListener.Get (gameObject).onClick = OnBtn;
		} else if (mParams.numButtons == 1) {
			if(btn1 != null){
				btn1.SetActive (true);
				UITools.SetLabelText (btn1, mParams.btn1Action);
				UIEventListener.Get (btn1).onClick = OnBtn;
			}
			if(btn2 != null){
				btn2.SetActive (false);
				UIEventListener.Get (btn2).onClick = null;
			}
			UIEventListener.Get (gameObject).onClick = null;
		} else {
			if(btn1 != null){
				btn1.SetActive (true);
				UITools.SetLabelText (btn1, mParams.btn1Action);
				UIEventListener.Get (btn1).onClick = OnBtn;
			}
			if(btn2 != null){
				btn2.SetActive (true);
				UITools.SetLabelText (btn2, mParams.btn2Action);
				UIEventListener.Get (btn2).onClick = OnBtn;
			}
			UIEventListener.Get (gameObject).onClick = null;
		}

		UITools.SetActive (transform, "black_bg", mParams.showOwnedBG);
	}
	
	/// <summary>
	/// A GameObject target gets SendMessage with the dialog as argument. Any other target needs an
	/// instance method of that name, public or not, taking one GameObject parameter; it is found by
	/// reflection, and a missing method throws. A callback name must never come with a null target.
	/// </summary>
	void SendCallback(string message) {
		if (mParams.target is GameObject) {
			((GameObject)mParams.target).SendMessage(message, gameObject);
		} else {
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			MethodInfo info = mParams.target.GetType().GetMethod(message, flags);
			if(info == null) {
				throw new Exception(message + " not found");
			}
			info.Invoke(mParams.target, new object[] { gameObject } );
		}
	}

	void OnBtn(GameObject btn) {
		if (mParams == null) {
			return;
		}
		// ClosePopup closes whichever popup is on top, so it runs before the callback can open
		// another one. The close itself waits a frame, so mParams is still set for the callback.
		UIManager.ClosePopup (destroyOnClose);

		// Buttons are told apart by name prefix. A zero-button tap on the dialog itself matches
		// neither unless the dialog's own name does, so an alert relies on onClosedCallback
		// instead.
		if (btn.name.StartsWith ("ibtn_opt1")) {
			if (mParams.onBtn1Cbk != null)
				SendCallback(mParams.onBtn1Cbk);
		} else if (btn.name.StartsWith("ibtn_opt2")) {
			if (mParams.onBtn2Cbk != null)
				SendCallback(mParams.onBtn2Cbk);
		}
	}
	
	void OnCancel(GameObject btn) {
		if (mParams == null) {
			return;
		}
		UIManager.ClosePopup (destroyOnClose);

		if (mParams.onCancelCallback != null)
			SendCallback(mParams.onCancelCallback);
	}

	/// <summary>
	/// UIManager sends this a frame after ClosePopup. Clearing mParams makes any later click on
	/// this instance return early until new params are set.
	/// </summary>
	void OnClosing() {
		if(mParams == null) return;

		if (mParams.onClosedCallback != null)
			SendCallback(mParams.onClosedCallback);

		if (shown) {
			shown = false;
			UIManager.Instance.InputControl.Pop();
		}

		mParams = null;
	}
}
