using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Base for paged loading: subclasses fetch one chunk at a time and report through the three
/// delegates.
/// </summary>
public abstract class Pager {
  public enum PagingMode {
    OnNeeded,
    Immediate
  }
  
  public delegate void PagerDataHandler(ArrayList data);
  public delegate void PagerEventHandler();

  /// <summary>
  /// Defaults to 1000 items per page and Immediate mode until changed.
  /// </summary>
  protected int pageSize = 1000;
  protected Pager.PagingMode pagingMode = Pager.PagingMode.Immediate;

  protected string dataKey;
  /// <summary>
  /// Null means no further page; HasMoreData reads this, so subclasses must set it after each
  /// chunk.
  /// </summary>
  protected string nextLink;

  public Pager.PagerEventHandler willLoadData;
  public Pager.PagerEventHandler loadDataFailed;
  public Pager.PagerDataHandler loadDataCompleted;

  protected Pager() {
  }

  public int PageSize {
    get {
      return pageSize;
    }
    set {
      pageSize = value;
    }
  }

  // Pages immediately or as data becomes required
  public Pager.PagingMode Mode {
    get {
      return pagingMode;
    }
    set {
      pagingMode = value;
    }
  }

  // The name of the data collection in the response
  public string DataKey {
    get {
      return dataKey;
    }
    set {
      dataKey = value;
    }
  }

  //
  // Returns true if there is more data and
  // LoadNextChunk will succeed.
  //
  public virtual bool HasMoreData {
    get {
      return nextLink != null;
    }
  }
  
  public virtual void Dispose()
  {
  }
  
  /// <summary>
  /// Begins loading from the given path with the given parameters; later chunks come through
  /// LoadNextChunk.
  /// </summary>
  public abstract void StartLoadingData(string graphPath,
                                      Dictionary<string, object> parameters);
  public abstract void LoadNextChunk();
}
