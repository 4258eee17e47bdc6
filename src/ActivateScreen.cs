/*
 * Clicking opens the target view through UIManager.ShowView in screenType mode, and subclasses
 * hook OnActivated, which runs at Start and again on each later enable.
 */
using UnityEngine;

public class ActivateScreen : MonoBehaviour
{
    public GameObject target;
    public UIManager.OpenMode screenType;
    /// <summary>
    /// Holds back OnEnable's call until Start has run, because Start makes the first call itself.
    /// </summary>
    private bool started;

    void Start()
    {
        started = true;
        OnActivated();
    }
    private void OnEnable()
    {
        if (started)
            OnActivated();
    }
    void OnClick()
    {
        if (!enabled || !gameObject.activeSelf) return;
        Activate();
    }
    public virtual void Activate()
    {
        if (target ==null)
            return;
        UIManager.ShowView(target,screenType);
    }

    protected virtual void OnActivated()
    {}

}
