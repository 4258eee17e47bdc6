/*
 * Tests UIManager's view stack, back navigation, delayed overlay views, alerts and input blocking
 * over a UI hierarchy built in code. xUnit makes a new instance for each test, so the constructor
 * resets headless state and then builds the root, camera and standard dialog. Screen adds inactive
 * tutor screens under main/ whose open and close callbacks let tests count calls. Tests drive
 * UIManager through its static ShowView and ShowAlert and its instance Back. They step frames
 * where the result only shows a frame later.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// UIManager over a UI root built in code, as the start builds it: the root (tag UI_Root) with the
/// UIManager, the UI camera and the standard dialog; the screens are first-commit views.
/// </summary>
[Collection("Headless")]
public class UIManagerTests
{
	readonly UIManager ui;
	readonly UICamera cam;

	public UIManagerTests()
	{
		// Clears state from earlier tests first, so the UIManager added below is the one
		// UIManager.Instance returns, as the first test asserts.
		Headless.ResetAll();
		GameObject root = new GameObject("UIRoot");
		root.tag = "UI_Root";
		ui = root.AddComponent<UIManager>();
		cam = BootScene.Child(root, "Camera").AddComponent<UICamera>();
		GameObject dialog = BootScene.Child(root, "dialogs/Dialog");
		UIDialog d = dialog.AddComponent<UIDialog>();
		d.text = BootScene.Child(dialog, "txt_message").AddComponent<UILabel>();
		d.btnCancel = BootScene.Child(dialog, "ibtn_cancel");
		BootScene.Child(dialog, "black_bg");
		// Starts hidden, so an active dialog after ShowAlert shows the alert opened it.
		dialog.SetActive(false);
		ui.dialog = dialog;
	}

	// A tutor screen: RefreshContents pushes the black effect and calls onOpen, OnClosing pops it and calls onClose.
	TutorialPopupScreen Screen(string name, Action opened, Action closed)
	{
		// Placed under main/ so UIManager.Find("main/" + name) resolves it.
		GameObject go = BootScene.Child(ui.gameObject, "main/" + name);
		TutorialPopupScreen s = go.AddComponent<TutorialPopupScreen>();
		s.tutorialText = BootScene.Child(go, "txt").AddComponent<UILabel>();
		s.SetText(name);
		s.SetDelegates(opened, closed);
		// Left inactive so only ShowView or its delayed form makes it visible.
		go.SetActive(false);
		return s;
	}

	/// <summary>
	/// Receives the alert's close callback by method name, so the handler can stay private; closed
	/// counts the calls.
	/// </summary>
	class AlertTarget
	{
		public int closed;
		void OnDialogClosed(GameObject dlg) { closed++; }
	}

	[Fact]
	public void ShowViewRefreshesAndBackClosesAndReturns()
	{
		int openedA = 0, openedB = 0, closedB = 0;
		TutorialPopupScreen a = Screen("ScreenA", () => openedA++, null);
		TutorialPopupScreen b = Screen("ScreenB", () => openedB++, () => closedB++);
		Assert.Same(ui, UIManager.Instance);
		Assert.Same(a.gameObject, UIManager.Find("main/ScreenA"));

		UIManager.ShowView(a.gameObject, UIManager.OpenMode.Panel);
		Assert.Equal(1, openedA);
		Assert.True(a.gameObject.activeSelf);
		Assert.Equal("ScreenA", ui.CurrentPanel);

		UIManager.ShowView(b.gameObject, UIManager.OpenMode.SubPanel);
		Assert.Equal(1, openedB);
		Assert.True(b.gameObject.activeSelf);
		Assert.False(a.gameObject.activeSelf);
		Assert.Equal("ScreenA", ui.From);
		// SubPanel keeps the hidden panel one below the top, as the back target.
		Assert.Same(a.gameObject, ui.menuStack.GetBack(1));
		Assert.False(ui.TopLevel());
		Assert.False(ui.BlackEffect.IsActive);

		// Back reopens a, which runs its onOpen again and raises openedA to 2.
		a.SetDelegates(() => openedA++, null);
		ui.Back();
		Assert.Equal(0, closedB);
		// b's close callback runs only on the next frame: closedB is still 0 right after Back.
		Headless.Step();
		Assert.Equal(1, closedB);
		Assert.False(b.gameObject.activeSelf);
		Assert.True(a.gameObject.activeSelf);
		Assert.Equal(2, openedA);
		Assert.Same(a.gameObject, ui.menuStack.GetTop());
		Assert.True(ui.TopLevel());

		// The pane's first screen stays.
		ui.Back();
		Assert.True(a.gameObject.activeSelf);
		Assert.Single(ui.menuStack);
	}

	[Fact]
	public void SubViewReplacesTopAndPanelUnderIsTheBackTarget()
	{
		GameObject list = Screen("TournamentsList", null, null).gameObject;
		GameObject sel = Screen("MatchSelection", null, null).gameObject;
		GameObject res = Screen("ChallengeResults", null, null).gameObject;
		// The third argument sits under sel in the stack, giving two entries with list hidden.
		UIManager.ShowView(sel, UIManager.OpenMode.Panel, list);
		Assert.Equal(2, ui.menuStack.Count);
		Assert.False(list.activeSelf);
		// SubView replaces sel at the top, so the count stays 2 and Back returns to list.
		UIManager.ShowView(res, UIManager.OpenMode.SubView, null);
		Assert.Equal(2, ui.menuStack.Count);
		Assert.False(sel.activeSelf);
		ui.Back(1);
		Assert.True(list.activeSelf);
		Assert.Equal("TournamentsList", ui.CurrentPanel);
	}

	[Fact]
	public void DelayedOverlayViewLeavesStackAndClosesOnClick()
	{
		int opened = 0, closed = 0;
		TutorialPopupScreen tutor = Screen("TutorPopup", () => opened++, () => closed++);
		// View mode opens after a 0.25-second delay, within 30 frames, and never enters the menu
		// stack.
		UIManager.ShowViewWithDelay(tutor.gameObject, UIManager.OpenMode.View, 0.25f);
		Assert.False(tutor.gameObject.activeSelf);
		Assert.True(Headless.RunUntil(() => tutor.gameObject.activeSelf, 30));
		Assert.Equal(1, opened);
		Assert.Empty(ui.menuStack);
		Assert.False(ui.TopLevel());
		tutor.gameObject.SendMessage("OnClick");
		Assert.Equal(1, closed);
		Assert.False(tutor.gameObject.activeSelf);
		Assert.True(ui.TopLevel());
	}

	[Fact]
	public void AlertCallsTargetBackOnClose()
	{
		AlertTarget target = new AlertTarget();
		UIManager.ShowAlert("hello", target, "OnDialogClosed");
		GameObject dialog = ui.dialog;
		Assert.True(dialog.activeSelf);
		Assert.False(ui.TopLevel());
		Headless.Step();
		Assert.Equal("hello", dialog.GetComponent<UIDialog>().text.text);
		// The open dialog blocks input by disabling the UI camera.
		Assert.False(cam.enabled);

		dialog.SendMessage("OnClick");
		Assert.True(ui.TopLevel());
		Headless.Step();
		Assert.Equal(1, target.closed);
		Assert.False(dialog.activeSelf);
		Assert.True(cam.enabled);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void InputControlNestingBlocksAndUnblocks()
	{
		Assert.True(cam.enabled);
		ui.InputControl.Push();
		Assert.False(cam.enabled);
		// A dialog opened while blocked nests inside the outer push.
		UIManager.ShowAlert("Wait", null, "OnDialogClosed");
		Headless.Step();
		Assert.False(ui.InputControl.IsActive);
		ui.dialog.SendMessage("OnClick");
		Headless.Step();
		Assert.False(ui.dialog.activeSelf);
		// The camera stays off after the dialog closes because the outer Push still holds; only
		// the matching Pop enables it.
		Assert.False(cam.enabled);
		ui.InputControl.Pop();
		Assert.True(cam.enabled);
		Assert.True(ui.InputControl.IsActive);
	}
}
