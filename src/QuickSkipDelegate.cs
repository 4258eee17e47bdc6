/// <summary>
/// Receiver of the QuickSkipDialog's outcome: pay to skip the wait, watch a video to shorten it,
/// the wait ran out while the dialog was open, or the dialog was cancelled.
/// </summary>
public interface QuickSkipDelegate
{
	void OnSkip();
	void OnReduce();
	void OnCompleted();
	void OnCancel();
}
