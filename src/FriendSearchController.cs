/*
 * Debounces a search field. The first text typed into an empty filter applies at once, and later
 * edits restart a CheckTimer countdown. Update commits the field text as the filter and raises
 * onFilterChanged once the countdown is over and the text differs.
 */
using System;
using UnityEngine;

public class FriendSearchController : MonoBehaviour
{
    public float CheckTimer = 2f;
    private UIInput searchField;
    private string lastInputText;
    private float inputCheckTimer;

    public Action onFilterChanged;

    private void Start()
    {
        searchField = GetComponentInChildren<UIInput>();
        searchField.text = string.Empty;
        inputCheckTimer = 0f;
        lastInputText = string.Empty;
    }

    public string filter
    {
        get
        {
            return lastInputText;
        }
    }

    public void ResetFilter()
    {
        lastInputText = string.Empty;
        searchField.text = string.Empty;
        inputCheckTimer = 0f;
    }

    private void OnInputChanged(UIInput inputField)
    {
        if (lastInputText == string.Empty)
        {
            lastInputText = inputField.text;
            if (onFilterChanged != null)
                onFilterChanged();
        }
        else
        {
            // Each edit pushes the commit back by CheckTimer seconds, 2 by default.
            inputCheckTimer = CheckTimer;
        }
    }

    private void Update()
    {
        if (inputCheckTimer > 0)
            inputCheckTimer -= Time.deltaTime;

        // Also picks up changes to the field that arrive without OnInputChanged.
        if (inputCheckTimer <= 0f && searchField.text != lastInputText)
        {
            lastInputText = searchField.text;
            if (onFilterChanged != null)
                onFilterChanged();
        }
    }
}
