using System;
using System.Collections.Generic;

/// <summary>
/// Ordered handlers called in turn until one returns true, which stops the rest from running.
/// </summary>
public class HandlerChain {
    private List<Func<bool>> handlers;

    public HandlerChain() {
        handlers = new List<Func<bool>>();
    }

    /// <summary>
    /// With front set the handler runs before those already registered, otherwise after them.
    /// </summary>
    public void RegisterHandler(Func<bool> func, bool front=false) {
        if (front)
            handlers.Insert(0, func);
        else 
            handlers.Add(func);
    }

    public void UnRegisterHandler(Func<bool> func) {
        handlers.Remove(func);
    }

    public void Notify() {
        // creates a copy of the list so we can unregister the handler while
        // processing the chain.
        Func<bool>[] delegates = handlers.ToArray();
        foreach(Func<bool> func in delegates) {
            if (func())
                break;
        }
    }

    public void Clear() {
        handlers.Clear();
    }
}
