/*
 * Puts the text from TextManager.GetSubText for key and subEntry into the label, fetching it again
 * only after a change.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class LocalizeText : MonoBehaviour
{
    public string key;
    public int subEntry;
    private bool _started = false;
    /// <summary>
    /// Set by each SetLocalizedText so OnTextLocalize refetches only after a change; an empty key
    /// leaves it set and the label untouched.
    /// </summary>
    private bool _dirty = true;

    void Start()
    {
        _started = true;
        OnTextLocalize();
    }

    public void SetLocalizedText(string textId)
    {
        key = textId;
        subEntry = 0;
        _dirty = true;
        // Before Start only the key is stored, and Start applies it.
        if (_started)
            OnTextLocalize();
    }
    public void SetLocalizedText(string textId, int subTextIndex)
    {
        key = textId;
        subEntry = subTextIndex;
        _dirty = true;
        if (_started)
            OnTextLocalize();
    }

    public void OnTextLocalize()
    {
        if (_dirty && !string.IsNullOrEmpty(key))
        {
            string text = TextManager.GetSubText(key, subEntry);
            var label = GetComponentInChildren<UILabel>();
            label.text = text;
            _dirty = false;
        }
    }
}
