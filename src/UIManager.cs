using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Nesting counter. The handler gets true only on 0 to 1 and false on reaching 0. IsActive means
/// nothing is pushed.
/// </summary>
public class SharedControl
{
    private int counter = 0;
    public Action<bool> OnActivateControl = null;

    public SharedControl() { counter = 0; }

    public void Push()
    {
        ++counter;
        if (counter == 1)
        {
            if (OnActivateControl != null)
                OnActivateControl(true);
        }
    }

    public void Pop()
    {
        // An extra Pop at zero stays at 0 but still calls the handler with false.
        counter = Mathf.Max(counter -= 1, 0);

        if (counter == 0 && OnActivateControl != null)
            OnActivateControl(false);
    }

    /// <summary>
    /// Calls the handler with false even if the counter was already 0.
    /// </summary>
    public void Reset()
    {
        counter = 0;
        if (OnActivateControl != null)
            OnActivateControl(false);
    }

    public bool IsActive { get { return counter == 0; } }
}

/// <summary>
/// Holds at most one push on the shared counter, however often Enable is called.
/// </summary>
public class UIControl
{
    private bool activated = false;
    private SharedControl _control = null;

    public UIControl(SharedControl control) { _control = control; }

    public bool isEnabled { get { return activated; } }

    public void Enable()
    {
        if(!activated)
        {
            activated = true;
            _control.Push();
        }
    }

    public void Disable()
    {
        if(activated)
        {
            activated = false;
            _control.Pop();
        }
    }

    public void Reset()
    {
        if(activated)
        {
            _control.Pop();
        }

        activated = false;
    }
}

public class UISpinner
{
    private bool activated = false;

    public UISpinner() { activated = false; }

    public bool isEnabled { get { return activated; } }

    public void Show()
    {
        if (!activated)
        {
            activated = true;
            UIManager.Instance.Spinner.Push();
        }
    }

    public void Hide()
    {
        if (activated)
        {
            UIManager.Instance.Spinner.Pop();
            activated = false;
        }
    }

    /// <summary>
    /// Unlike UIControl.Reset, this does not Pop the spinner counter.
    /// </summary>
    public void Reset() { activated = false; }
}

/// <summary>
/// Scene singleton on the UI root (tag "UI_Root"); every view is an object under it. Screens form
/// the menu stack, whose bottom is the pane's first screen (the main page is one), and only its
/// top is active: a screen that leaves gets OnClosing, one that comes
/// back gets RefreshContents. Overlay views (OpenMode.View) and popups open over the stack without
/// touching it.
/// </summary>
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// View: overlay over the current screen, closed with CloseView. Panel: a new navigation pane,
    /// the stack starts again from it. SubPanel: pushed over the current screen. SubView: takes
    /// the place of the current screen, so Back skips it.
    /// </summary>
    public enum OpenMode { View, Panel, SubPanel, SubView }

    /// <summary>
    /// GetBack(0) is the top, GetBack(1) the screen under it; null past the bottom.
    /// </summary>
    public class MenuStack : List<GameObject>
    {
        public GameObject GetTop() { return GetBack(0); }
        public GameObject GetBack(int n) { return n < Count ? this[Count - 1 - n] : null; }
    }

    public static UIManager Instance { get; private set; }

    /// <summary>
    /// Values handed from one screen to the next. Static, so it outlives the UI objects.
    /// </summary>
    public static DataObject Context = new DataObject();

    public GameObject Top_UI;
    public GameObject dialog;
    public MenuBar menuBar;

    public SharedControl InputControl = new SharedControl();
    public SharedControl BlackEffect = new SharedControl();
    public SharedControl Spinner = new SharedControl();
    public MenuStack menuStack = new MenuStack();

    private List<GameObject> views = new List<GameObject>();
    private List<GameObject> popups = new List<GameObject>();
    private List<GameObject> closing = new List<GameObject>();
    private List<GameObject> listeners = new List<GameObject>();

    void Awake()
    {
        Instance = this;
        InputControl.OnActivateControl = BlockInput;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// While input is blocked the UI cameras under the root, which dispatch touches, are disabled.
    /// </summary>
    void BlockInput(bool block)
    {
        foreach (UICamera cam in GetComponentsInChildren<UICamera>(true))
            cam.enabled = !block;
    }

    /// <summary>
    /// Name of the screen under the current one, i.e. the one it was opened from.
    /// </summary>
    public string From { get { return NameOf(menuStack.GetBack(1)); } }

    public string CurrentPanel { get { return NameOf(menuStack.GetTop()); } }

    public bool IsLoadingScreenActive
    {
        get
        {
            Transform t = Top_UI.transform.Find("BlackScreen");
            return t != null && t.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// True on a pane's first screen (the main page or a tab) with no overlay view or popup open.
    /// Panels refresh after the stack restarts, so their help screens see it true.
    /// </summary>
    public bool TopLevel()
    {
        return menuStack.Count <= 1 && views.Count == 0 && popups.Count == 0;
    }

    public MenuBar GetMenuBar() { return menuBar; }

    public void EnableMenubar(bool enable) { menuBar.SetTutorialMode(!enable); }

    /// <summary>
    /// Registered objects get OnPanelOpened(view) whenever a screen is opened.
    /// </summary>
    public void AddEvenListener(GameObject listener) { listeners.Add(listener); }

    public void RemoveEvenListener(GameObject listener) { listeners.Remove(listener); }

    static string NameOf(GameObject go) { return go != null ? go.name : null; }

    /// <summary>
    /// Finds an object by path under the UI root, inactive ones included.
    /// </summary>
    public static GameObject Find(string path)
    {
        Transform t = Instance.transform.Find(path);
        return t != null ? t.gameObject : null;
    }

    void Show(GameObject view)
    {
        EndClose(view, false);
        view.SetActive(true);
        view.SendMessage("RefreshContents", SendMessageOptions.DontRequireReceiver);
    }

    void Hide(GameObject view)
    {
        view.SendMessage("OnClosing", SendMessageOptions.DontRequireReceiver);
        view.SetActive(false);
    }

    void Opened(GameObject view)
    {
        Show(view);
        foreach (GameObject listener in listeners.ToArray())
            listener.SendMessage("OnPanelOpened", view, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// For a Panel, under is the screen the view sits on (Back returns to it).
    /// </summary>
    public static void ShowView(GameObject view, OpenMode mode = OpenMode.View, GameObject under = null)
    {
        UIManager ui = Instance;
        if (mode == OpenMode.View)
        {
            if (!ui.views.Contains(view))
                ui.views.Add(view);
            ui.Show(view);
            return;
        }
        if (mode == OpenMode.Panel)
        {
            ShowStack(view, under);
            return;
        }
        GameObject top = ui.menuStack.GetTop();
        if (top != null)
        {
            ui.Hide(top);
            if (mode == OpenMode.SubView)
                ui.menuStack.RemoveAt(ui.menuStack.Count - 1);
        }
        ui.menuStack.Add(view);
        ui.Opened(view);
    }

    public static void ShowViewWithDelay(GameObject view, OpenMode mode, float delay)
    {
        Instance.StartCoroutine(ShowLater(view, mode, delay));
    }

    static IEnumerator ShowLater(GameObject view, OpenMode mode, float delay)
    {
        yield return new WaitForSeconds(delay);
        ShowView(view, mode);
    }

    /// <summary>
    /// A new pane: the first view is the top, the last the bottom (nulls are skipped). The old
    /// screens get OnChangePanel and the old top OnClosing.
    /// </summary>
    public static void ShowStack(params GameObject[] stack)
    {
        UIManager ui = Instance;
        foreach (GameObject view in ui.menuStack)
            view.SendMessage("OnChangePanel", SendMessageOptions.DontRequireReceiver);
        GameObject top = ui.menuStack.GetTop();
        if (top != null)
            ui.Hide(top);
        ui.menuStack.Clear();
        for (int i = stack.Length - 1; i >= 0; i--)
        {
            if (stack[i] != null)
                ui.menuStack.Add(stack[i]);
        }
        ui.Opened(stack[0]);
    }

    /// <summary>
    /// Closes the top screen and the ones under it, then shows the screen below again. The pane's
    /// first screen stays: TutorActionDialog reads the top as soon as the main page is up. The
    /// leaving screen gets OnClosing on the next frame, as a closing popup does: callers such as
    /// SubActivitySelectionController still read their selection after calling Back.
    /// </summary>
    public void Back(int screens = 1)
    {
        screens = Mathf.Min(screens, menuStack.Count - 1);
        if (screens <= 0)
            return;
        GameObject top = menuStack.GetTop();
        menuStack.RemoveRange(menuStack.Count - screens, screens);
        Show(menuStack.GetTop());
        closing.Add(top);
        StartCoroutine(CloseLater(top, false));
    }

    /// <summary>
    /// Closes an overlay view, or the top screen (as Back).
    /// </summary>
    public static void CloseView(GameObject view)
    {
        UIManager ui = Instance;
        if (ui.views.Remove(view))
            ui.Hide(view);
        else if (ui.menuStack.GetTop() == view)
            ui.Back(1);
    }

    /// <summary>
    /// Modal popup over everything. With instantiate a copy is shown under the root. onShown runs
    /// before RefreshContents, so it can hand the popup its data.
    /// </summary>
    public static void ShowPopup(GameObject popup, bool instantiate = false, Action<GameObject> onShown = null)
    {
        UIManager ui = Instance;
        if (instantiate)
        {
            popup = Instantiate(popup) as GameObject;
            popup.transform.parent = ui.transform;
        }
        else
        {
            ui.EndClose(popup, false);
        }
        ui.popups.Add(popup);
        popup.SetActive(true);
        if (onShown != null)
            onShown(popup);
        popup.SendMessage("RefreshContents", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Closes the top popup. It leaves the popup list at once, but gets OnClosing and is hidden
    /// (or destroyed) only on the next frame: UIDialog still reads its params after this call, and
    /// its OnClosing clears them. Reopening it earlier finishes the close first.
    /// </summary>
    public static void ClosePopup(bool destroy = false)
    {
        UIManager ui = Instance;
        if (ui.popups.Count == 0)
            return;
        GameObject popup = ui.popups[ui.popups.Count - 1];
        ui.popups.RemoveAt(ui.popups.Count - 1);
        ui.closing.Add(popup);
        ui.StartCoroutine(ui.CloseLater(popup, destroy));
    }

    IEnumerator CloseLater(GameObject popup, bool destroy)
    {
        yield return null;
        EndClose(popup, destroy);
    }

    void EndClose(GameObject popup, bool destroy)
    {
        if (!closing.Remove(popup))
            return;
        Hide(popup);
        if (destroy)
            Destroy(popup);
    }

    /// <summary>
    /// Shows a dialog object carrying UIDialog with the given params.
    /// </summary>
    public static void ShowDialog(GameObject dialog, UIDialogParams p)
    {
        ShowPopup(dialog, false, go => go.GetComponent<UIDialog>().SetParams(p));
    }

    /// <summary>
    /// Uses the standard dialog.
    /// </summary>
    public static void ShowDialogMessage(UIDialogParams p)
    {
        ShowDialog(Instance.dialog, p);
    }

    /// <summary>
    /// Confirmation: the confirm button calls onOk on the target, the cancel button onCancel.
    /// </summary>
    public static void ShowDialogMessage(string text, GameObject target, string onOk, string onCancel = null)
    {
        ShowActionDialog(text, TextManager.GetText("TXT_confirm"), target, onOk, onCancel);
    }

    public static void ShowActionDialog(string text, string actionLabel, object target, string onConfirm, string onCancel)
    {
        UIDialogParams p = new UIDialogParams();
        p.InitializeAction(text, actionLabel, target, onConfirm, onCancel);
        ShowDialogMessage(p);
    }

    /// <summary>
    /// Alert closed by a tap; onClosed is called on the target once it has closed. Many callers
    /// pass a callback name with a null target: the name is then dropped.
    /// </summary>
    public static void ShowAlert(string text, object target, string onClosed)
    {
        UIDialogParams p = new UIDialogParams();
        p.InitializeAlert(text);
        p.target = target;
        p.onClosedCallback = target != null ? onClosed : null;
        ShowDialogMessage(p);
    }

    public static void ShowLocalizedAlert(string textKey, object target = null, string onClosed = null)
    {
        ShowAlert(TextManager.GetText(textKey), target, onClosed);
    }
}
