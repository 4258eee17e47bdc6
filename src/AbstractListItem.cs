/*
 * Base for Unity list entry components that redraw from a reference-type data item.
 */
using UnityEngine;

public abstract class AbstractListItem<T> : MonoBehaviour where T : class
{
    /// <summary>
    /// Each subclass decides how to show the given item.
    /// </summary>
    public abstract void RefreshData( T data );
}
