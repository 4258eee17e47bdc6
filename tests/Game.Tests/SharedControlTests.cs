/*
 * Two Enables hold one push at most: after Disable, only the direct Push keeps the control
 * inactive.
 */
using Xunit;

public class SharedControlTests
{
	[Fact]
	public void UIControlHoldsAtMostOnePush()
	{
		var control = new SharedControl();
		var ui = new UIControl(control);
		ui.Enable();
		ui.Enable();
		control.Push();
		ui.Disable();

		Assert.False(control.IsActive);
		control.Pop();
		Assert.True(control.IsActive);
	}
}
