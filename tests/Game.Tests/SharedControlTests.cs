using System.Collections.Generic;
using Xunit;

public class SharedControlTests
{
	[Fact]
	public void NestedPushesNotifyOnlyOnFirstPushAndLastPop()
	{
		var control = new SharedControl();
		var calls = new List<bool>();
		control.OnActivateControl = calls.Add;

		control.Push();
		control.Push();
		control.Pop();
		Assert.False(control.IsActive);
		control.Pop();

		Assert.True(control.IsActive);
		Assert.Equal(new[] { true, false }, calls);
	}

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
