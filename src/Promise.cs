using System;

/// <summary>
/// Base promise implementation.
/// Represents a promise to produce a value of some type in the future.
/// Use Promise.Done() or Promise.Fail() to be notified when the promise is either fulfilled or rejected.
/// </summary>
public interface Promise
{
    /// <summary>
    /// Invoke a callback when the promise is resolved.
    /// </summary>
    Promise Done(Action callback);

    /// <summary>
    /// Invoke a callback when the promise is rejected.
    /// </summary>
    Promise Fail(Action callback);

    /// <summary>
    /// Invoke a callback when the promise is finished (resolved or rejected).
    /// </summary>
    Promise Always(Action callback);
    
    /// <summary>
    /// Check if the promise has been rejected.
    /// </summary>
    bool IsRejected { get; }        
    
    /// <summary>
    /// Check if the promise has been resolved.
    /// Same as IsFulfilled (only added for backwards compatibility).
    /// </summary>
    bool IsResolved { get; }
    
    /// <summary>
    /// Check if the promise has been fulfilled.
    /// Same as IsResolved (added as more naturual version of the above for people not used to American English).
    /// </summary>
    bool IsFulfilled { get; }
}

/// <summary>
/// The overloads take Action&lt;T&gt; callbacks and return Promise&lt;T&gt;, so chained calls keep
/// the typed interface.
/// </summary>
public interface Promise<T> : Promise
{
    /// <summary>
    /// Alternate Done with result for easier chaining.
    /// </summary>
    Promise<T> Done(Action<T> callback);

    /// <summary>
    /// Alternate Fail for easier chaining.
    /// </summary>
    Promise<T> Fail(Action<T> callback);
    
    /// <summary>
    /// Alternate Always for easier chaining.
    /// </summary>
    Promise<T> Always(Action<T> callback);
}
