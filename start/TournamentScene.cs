// The menu scene's tournaments and rankings, built with the game's classes: the tournament list
// (TournamentSelection, one TournamentItem per tier), the standings (TournamentView with its pools of
// group headers and participant rows), the tournament-over dialog that the game's event
// trigger shows (TournamentCompleteDlg), the ranking screen (Ranking with its GLOBAL and weight tabs,
// its list's rows with their show button, and the player's own row).
using System.Linq;
using UnityEngine;
using static BootScene;

/// <summary>
/// Every object it makes comes from BootScene's helpers, such as View, Child, Label, Button, Scroll
/// and Picture. It stores them into the components' fields, so a path named here must match the
/// path the runtime code expects for the same part.
/// </summary>
public static class TournamentScene
{
	/// <summary>trigger: the game's event trigger, which shows the tournament-over dialog.</summary>
	public static void Build(GameObject root, GameEventsTrigger trigger)
	{
		// The holder is made inactive before any template is created under it, so the tournament
		// item, position-changed, participant and group templates sit disabled here rather than
		// running as live rows.
		GameObject prefabs = new GameObject("TournamentPrefabs");
		prefabs.SetActive(false);
		GameObject item = Child(prefabs, "TournamentItem");
		TournamentItem config = item.AddComponent<TournamentItem>();
		config.categoryName = Label(item, "txt_name");
		config.lockedText = Label(item, "txt_locked");
		// The label's object also receives a TournamentTimer, and the field keeps that timer
		// component, not the label.
		config.timerText = Label(item, "txt_timer").gameObject.AddComponent<TournamentTimer>();
		config.icoLocked = Child(item, "img_locked").AddComponent<UISprite>();
		config.icoBelt = Child(item, "img_belt").AddComponent<UISprite>();
		config.btnSelect = Button(item, "ibtn_select");
		Child(config.btnSelect, "text");
		config.note = Child(item, "note");

		GameObject list = View(root, "main/TournamentsList");
		TournamentSelection selection = list.AddComponent<TournamentSelection>();
		// The list is given the disabled TournamentItem template from the holder above, not an
		// object under the screen.
		selection.prefab = item;
		GameObject scroll = Scroll(list, "scroll");
		selection.grid = Child(scroll, "grid").AddComponent<UIGrid>();
		selection.grid.gameObject.AddComponent<UICenterOnChild>();
		Child(list, "pleasewait");

		GameObject standings = View(root, "main/TournamentView");
		TournamentView view = standings.AddComponent<TournamentView>();
		view.pageTitle = Label(standings, "txt_title");
		// The play button is read back through GetComponent<UIImageButtonEx>, so Button must have
		// put that component on it; otherwise playMatch is null and the next line throws on
		// playMatch.gameObject.
		view.playMatch = Button(standings, "ibtn_play").GetComponent<UIImageButtonEx>();
		OnClick(standings, view.playMatch.gameObject, "OnPlayMatch");
		Button(standings, "ANCHOR_R/ibtn_close");
		// The local scroll is reused for the standings' own scrolled panel, "scroll_view", once
		// the list's grid has been stored.
		scroll = Scroll(standings, "scroll_view");
		view.grid = Child(scroll, "grid").transform;
		view.grid.gameObject.AddComponent<UICenterOnChild>();
		view.posChangedPrefab = Child(prefabs, "PositionChanged");
		Label(view.posChangedPrefab, "txt");
		view.rowPrefab = Child(prefabs, "PartecipantRow");
		PartecipantRow participant = view.rowPrefab.AddComponent<PartecipantRow>();
		participant.userName = Label(view.rowPrefab, "txt_name");
		participant.points = Label(view.rowPrefab, "txt_points");
		participant.rank = Label(view.rowPrefab, "txt_rank");
		participant.picture = Picture(view.rowPrefab);
		participant.btnShow = Button(view.rowPrefab, "ibtn_show");
		participant.btnShow.AddComponent<UIEventListener>();
		// Each participant row shades its background through AlternateRow, using the sprite made
		// on its "bg" child.
		view.rowPrefab.AddComponent<AlternateRow>().bg = Child(view.rowPrefab, "bg").AddComponent<UISprite>();
		view.groupPrefab = Child(prefabs, "TournamentGroupRow");
		TournamentGroupRow group = view.groupPrefab.AddComponent<TournamentGroupRow>();
		group.groupId = Label(view.groupPrefab, "txt_group");
		group.cup = Child(view.groupPrefab, "center/cup").transform;
		// The cup sprite hangs under an extra "scaled" child, so group.cup's transform is the
		// parent of that scaled node, not the sprite itself.
		Child(group.cup.gameObject, "scaled/img_cup").AddComponent<UISprite>();
		group.coins = Label(view.groupPrefab, "center/coins").transform;
		group.bucks = Label(view.groupPrefab, "center/bucks").transform;

		GameObject dlg = View(root, "dialogs/TournamentCompleteDlg");
		dlg.AddComponent<BoxCollider>();
		TournamentCompleteDlg result = dlg.AddComponent<TournamentCompleteDlg>();
		result.titleText = Label(dlg, "info/txt_title");
		result.footerText = Label(dlg, "info/txt_footer");
		result.rewardText = Label(dlg, "info/txt_reward");
		result.positionText = Label(dlg, "info/txt_position");
		result.rewards = Price(dlg, "info/rewards");
		Child(dlg, "waiting");
		// The event trigger keeps the dialog's object, not its TournamentCompleteDlg component.
		trigger.tournamentCompletedDlg = dlg;

		GameObject ranking = View(root, "main/Ranking");
		Ranking r = ranking.AddComponent<Ranking>();
		r.tabs = Child(ranking, "tabs").AddComponent<TabBar>();
		// Tab buttons are named by their texts, in order: index 0 is GLOBAL, then one per entry of
		// CharacterAttributes.categories. With three categories, for example, tabs holds four
		// buttons and the first category is at index 1.
		r.tabs.tabs = new[] { "GLOBAL" }.Concat(CharacterAttributes.categories).Select(t => Button(r.tabs.gameObject, t)).ToArray();
		// This child sits beside the tab buttons but is created after the array is built, so it is
		// not one of the tabs.
		Child(r.tabs.gameObject, "gamecenter");
		r.scrollView = Scroll(ranking, "scroll");
		GameObject rows = Child(r.scrollView, "list");
		// Eight fixed rows, row0 to row7, each with its own show button and listener. The
		// wrapped-list component is added only after they all exist as children of "list".
		for (int i = 0; i < 8; i++) {
			RankingRow other = RankRow(Child(rows, "row" + i));
			other.btnShow = Button(other.gameObject, "ibtn_show");
			other.btnShow.AddComponent<UIEventListener>();
		}
		rows.AddComponent<UIArrayListWrapped>();
		// The player's own row lies outside the scrolled list and has no show button; it shares
		// its other parts with the list rows through RankRow.
		r.playerRow = RankRow(Child(ranking, "me")).gameObject;
	}

	/// <summary>A ranking row: the user's name, rank, points, picture and the row's shade.</summary>
	static RankingRow RankRow(GameObject go)
	{
		// RankRow serves both the eight list rows and the "me" row, so any part added here appears
		// on both; the show button is added by the caller only for list rows.
		RankingRow row = go.AddComponent<RankingRow>();
		row.playerName = Label(go, "txt_name");
		row.playerRank = Label(go, "txt_rank");
		row.playerPoints = Label(go, "txt_points");
		row.picture = Picture(go);
		go.AddComponent<AlternateRow>().bg = Child(go, "bg").AddComponent<UISprite>();
		return row;
	}
}
