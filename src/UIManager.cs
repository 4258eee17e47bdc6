using UnityEngine;
using System;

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
