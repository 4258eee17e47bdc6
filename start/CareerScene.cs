// The menu scene's career screens, built with the game's classes: TournamentChallengesController on
// "main", the parent of the tournament screens whose messages it routes (PlayMatch,
// ShowCurrentTournament), and the views it routes between: the new-challenges presentation, the
// loading of the opponents, the challenge list (one ChallengeListItem per challenge), the match list
// (ChallengeMatchListItem rows, MatchLoader), the match results, the challenge results, the belt and
// the level-up panels. Also the standings' and ranking's link to another user's gym.
using UnityEngine;
using static BootScene;

public static class CareerScene
{
	/// <summary>After the tournament screens and the participant gym are made.</summary>
	public static void Build(GameObject root)
	{
		// Every screen below hangs under this "main" child, and the controller added on it gets
		// one field per view that it switches between.
		GameObject main = Child(root, "main");
		TournamentChallengesController c = main.AddComponent<TournamentChallengesController>();
		c.tournamentListView = Child(main, "TournamentsList");
		c.tournamentView = Child(main, "TournamentView");
		// The participant gym view is looked up by path, so it must already exist when Build runs;
		// TournamentView and Ranking both get this one object.
		GameObject gym = UIManager.Find("main/ParticipantGym");
		c.tournamentView.GetComponent<TournamentView>().participantGymView = gym;
		Child(main, "Ranking").GetComponent<Ranking>().playerDetailsView = gym;
		// The fight tutorial's end takes the event filter off the menu's camera.
		Child(root, "Camera").layer = LayerMask.NameToLayer("UI_Main");

		// The presentation is wired by hand here, while the other views come from the helpers
		// below.
		GameObject view = View(main, "ChallengePresentation");
		ChallengeNewChallengeLevel presentation = view.AddComponent<ChallengeNewChallengeLevel>();
		presentation.title = Label(view, "txt_title");
		presentation.level = Label(view, "txt_level");
		// The confirm button is bound through OnClick to the message name "OnConfirm", with the
		// view itself as the target.
		OnClick(view, Button(view, "ibtn_confirm"), "OnConfirm");
		c.challengePresentation = view;

		// Each helper takes the view it is given and returns it, so these controller fields hold
		// the view GameObjects, not the components added on them.
		c.challengeLoading = Loading(View(main, "ChallengeLoading"));
		c.challengeListView = List(View(main, "ChallengeList"));
		c.matchSelectionView = Matches(root, View(main, "ChallengeMatchList"));
		c.matchResultsView = MatchResults(View(main, "ChallengeMatchResults"));
		c.challengeResultsView = Results(View(main, "ChallengeResults"));

		view = View(main, "ChallengeBeltUnlocked");
		ChallengeBeltUnlocked belt = view.AddComponent<ChallengeBeltUnlocked>();
		belt.ibtnRedeem = Button(view, "ibtn_redeem").GetComponent<UIImageButtonEx>();
		belt.mainText = Label(view, "txt_main");
		Child(view, "img_belt").AddComponent<UISprite>();
		c.beltUnlockedView = view;

		view = View(main, "BoxerLevelUp");
		BoxerLevelUp levelUp = view.AddComponent<BoxerLevelUp>();
		levelUp.ibtnRedeem = Button(view, "ibtn_redeem").GetComponent<UIImageButtonEx>();
		levelUp.levelText = Label(view, "txt_level");
		c.boxerLevelUp = view;
	}

	/// <summary>The opponents sliding in: rows of a grid in a clipped panel.</summary>
	static GameObject Loading(GameObject view)
	{
		// Title runs first and adds the ChallengePageTitle component and the "txt_title" label, so
		// the loading screen shares the same title setup as the match list, match results and
		// challenge results.
		Title(view);
		ChallengeLoading loading = view.AddComponent<ChallengeLoading>();
		// The right anchor is the "ANCHOR_R" child, which List and Matches also use as the parent
		// of their close buttons.
		loading.rightAnchor = Child(view, "ANCHOR_R");
		GameObject panel = Child(view, "panel");
		// The rows sit in a UIPanel so the sliding rows stay inside the panel's area, with a
		// UIGrid on "matches" to lay them out.
		panel.AddComponent<UIPanel>();
		loading.matches = Child(panel, "matches").transform;
		loading.matches.gameObject.AddComponent<UIGrid>();
		// There are three rows, one per opponent, the same count as the three heads per item in
		// List and the three match rows in Results.
		for (int i = 0; i < 3; i++) {
			GameObject row = Child(loading.matches.gameObject, "row" + i);
			foreach (string l in new[] { "txt_match", "txt_name", "txt_gym" })
				Label(row, l);
			// TextRelativeLayout gets the gym label and the gym-name label in that order;
			// "txt_gym" is asked for again here after the loop above.
			row.AddComponent<TextRelativeLayout>().labels = new[] { Label(row, "txt_gym"), Label(row, "txt_gym_name") };
			Head(row, "tex_head");
			Level(row);
			// ChallengeLoadingRow is added last, after the row's labels, head and level are in
			// place.
			row.AddComponent<ChallengeLoadingRow>();
		}
		return view;
	}

	/// <summary>The challenge list: one row per challenge of the boxer's category.</summary>
	static GameObject List(GameObject view)
	{
		ChallengeListController list = view.AddComponent<ChallengeListController>();
		// The opponent view is looked up by path, the same "main/BoxerDetails" object that Matches
		// hands to its controller.
		list.opponentView = UIManager.Find("main/BoxerDetails");
		list.pageTitle = Label(view, "txt_title").gameObject;
		list.scrollView = Scroll(view, "scroll");
		GameObject grid = Child(list.scrollView, "list");
		// Three items are built up front under "list", and the UIArrayListWrapped at the end is
		// added only once they already sit under the grid.
		for (int i = 0; i < 3; i++) {
			GameObject row = Child(grid, "Item" + i);
			ChallengeListItem item = row.AddComponent<ChallengeListItem>();
			item.btnPlay = Button(row, "ibtn_play");
			Label(item.btnPlay, "text");
			item.timer = Label(row, "txt_timer").gameObject;
			// The timer starts hidden.
			item.timer.SetActive(false);
			item.energy = Child(row, "energy");
			UILabel energy = Label(item.energy, "txt_energy");
			// The energy label gets its own UIFont component on its own object, the same way Title
			// sets up its first label.
			energy.font = energy.gameObject.AddComponent<UIFont>();
			Child(item.energy, "img_lightning");
			item.prizes = Child(row, "prizes");
			Label(item.prizes, "coins");
			Label(item.prizes, "gems");
			Label(row, "txt_reward");
			// Each item holds exactly three head slots, "head0" to "head2", each with a texture, a
			// name label and a level.
			item.boxerHeads = new GameObject[3];
			for (int h = 0; h < 3; h++) {
				GameObject head = item.boxerHeads[h] = Child(row, "head" + h);
				Head(head, "texture");
				Label(head, "txt_boxer_name");
				Level(head);
			}
			item.txtStatus = Child(row, "txt_status");
			item.imageBar = Child(row, "img_bar").AddComponent<UISprite>();
			// The field is named "bacground"; the sprite is added on the "bg" child.
			item.bacground = Child(row, "bg").AddComponent<UISprite>();
		}
		list.listView = grid.AddComponent<UIArrayListWrapped>();
		// The close button sits under "ANCHOR_R" and is bound to "OnBack" on the view.
		OnClick(view, Button(view, "ANCHOR_R/ibtn_close"), "OnBack");
		return view;
	}

	/// <summary>The running challenge's matches: a row per match from the template, and its loader.</summary>
	static GameObject Matches(GameObject root, GameObject view)
	{
		Title(view);
		Button(view, "ANCHOR_R/ibtn_close");
		// The sponsored splash is a child of the scene root, not of this view, so it can show
		// outside the match list; MatchLoader only holds a reference to it.
		GameObject splash = Child(root, "SponsoredBy");
		Label(splash, "txt_sponsored");
		view.AddComponent<MatchLoader>().sponsoredSplash = splash;
		BasicList list = Child(Scroll(view, "scroll"), "grid").AddComponent<BasicList>();
		// The row is a template under a "prefabs" view, and the BasicList uses it as its prefab,
		// so it is not itself an entry in the grid.
		GameObject row = list.prefab = Child(View(view, "prefabs"), "match");
		ChallengeMatchListItem item = row.AddComponent<ChallengeMatchListItem>();
		item.btnFight = Button(row, "ibtn_fight");
		item.btnStats = Button(row, "ibtn_stats");
		Child(item.btnStats, "image").AddComponent<UISprite>();
		item.txtFight = Label(row, "txt_fight").gameObject;
		item.playerName = Label(row, "txt_player").gameObject;
		item.opponentName = Label(row, "txt_opponent").gameObject;
		item.playerWin = Child(row, "img_player_win");
		item.opponenWin = Child(row, "img_opponent_win");
		// Head returns the texture object, and the item keeps its parent ("player" or "opponent");
		// the same parent step applies to the equipment icons below.
		item.playerTexture = Head(row, "player/texture").transform.parent.gameObject;
		item.opponentTexture = Head(row, "opponent/texture").transform.parent.gameObject;
		item.playerItems = EquipIcons(row, "player_items/items").transform.parent.gameObject;
		item.opponentItems = EquipIcons(row, "opponent_items/items").transform.parent.gameObject;
		// Only the player's items get the buy buttons. One BoxCollider on "buttons" sends
		// "OnBuyFightItem" upward with the sender included, so the handler receives the object
		// that was pressed.
		GameObject buttons = Child(item.playerItems, "buttons");
		buttons.AddComponent<BoxCollider>();
		ButtonSendMessageUpward buy = buttons.AddComponent<ButtonSendMessageUpward>();
		buy.messageName = "OnBuyFightItem";
		buy.include_sender = true;
		// Each of the four slots gets a sprite with a TweenColor and a GrayWidgets component.
		for (int i = 0; i < 4; i++) {
			GameObject slot = Child(buttons, "slot" + i);
			Child(slot, "image").AddComponent<UISprite>().gameObject.AddComponent<TweenColor>();
			slot.AddComponent<GrayWidgets>();
		}
		Level(row, "lvl_player");
		Level(row, "lvl_opponent");
		GameObject change = Button(row, "ibtn_change");
		// The change button sends "OnChangeOpponent" upward without the sender.
		change.AddComponent<ButtonSendMessageUpward>().messageName = "OnChangeOpponent";
		Child(change, "image").AddComponent<UISprite>().gameObject.AddComponent<TweenColor>();
		// The controller is added after MatchLoader and the row template, and it gets the list and
		// the shared BoxerDetails view.
		ChallengeMatchListController matches = view.AddComponent<ChallengeMatchListController>();
		matches.listView = list;
		matches.opponentView = UIManager.Find("main/BoxerDetails");
		return view;
	}

	/// <summary>The results of the match just fought: its rounds, the winner and the score.</summary>
	static GameObject MatchResults(GameObject view)
	{
		Title(view);
		ChallengeMatchResultsController r = view.AddComponent<ChallengeMatchResultsController>();
		r.rounds = Child(view, "rounds");
		// There are five round rows, each with four labels; "bg" is also made as a label.
		for (int i = 0; i < 5; i++) {
			GameObject round = Child(r.rounds, "round" + i);
			foreach (string l in new[] { "txt_round", "bg", "txt_player", "txt_opponent" })
				Label(round, l);
		}
		r.txtScore = Label(view, "txt_score").gameObject;
		r.txtPlayerName = Label(view, "txt_player").gameObject;
		r.txtOpponentName = Label(view, "txt_opponent").gameObject;
		r.playerWin = Child(view, "img_player_win");
		r.opponentWin = Child(view, "img_opponent_win");
		r.pageMainTitle = Label(view, "txt_main_title").gameObject;
		r.btnProceed = Button(view, "ibtn_proceed");
		Label(r.btnProceed, "text");
		OnClick(view, r.btnProceed, "OnProceed");
		r.texPlayer = Head(view, "tex_player");
		r.texOpponent = Head(view, "tex_opponent");
		r.roundDetails = Child(view, "round_details");
		GameObject score = Child(view, "score");
		// s and r.matchScore are the same component.
		ChallengeMatchScore s = r.matchScore = score.AddComponent<ChallengeMatchScore>();
		s.scoreObject = Child(score, "score_anim");
		Label(s.scoreObject, "txt_score");
		Label(s.scoreObject, "txt_score_value");
		s.gymPower = Label(score, "txt_gym_power").gameObject;
		s.btnDetails = Button(score, "ibtn_details");
		// The details button is bound to "OnToggleDetails" on the view, not on the score object.
		OnClick(view, s.btnDetails, "OnToggleDetails");
		s.scoreDetails = Child(score, "details").transform;
		// The six value labels sit under "details", at the paths given here, which include nested
		// children such as "round_score/txt_value".
		foreach (string l in new[] { "round_score/txt_value", "attack_bonus/txt_value", "defense_bonus/txt_value", "ko_bonus/txt_value", "txt_sum", "gym/txt_value" })
			Label(s.scoreDetails.gameObject, l);
		return view;
	}

	/// <summary>The challenge's end: each match's winner, the prize to redeem and the belt's progress.</summary>
	static GameObject Results(GameObject view)
	{
		Title(view);
		ChallengeResultsController r = view.AddComponent<ChallengeResultsController>();
		r.matches = Child(view, "matches");
		for (int i = 0; i < 3; i++) {
			GameObject row = Child(r.matches, "match" + i);
			Label(row, "txt_matchName");
			// Each row has the sides "player" and "opp"; the sticker's name ends with the side,
			// giving "img_sticker_winner_player" and "img_sticker_winner_opp".
			foreach (string side in new[] { "player", "opp" }) {
				Label(row, side + "/txt_boxerName");
				Child(row, side + "/img_sticker_winner_" + side);
				Child(row, side + "/txt_winner");
				Head(row, side + "/img_ico_boxerhead/texture");
			}
		}
		r.youWin = Label(view, "txt_win").gameObject;
		r.youLose = Label(view, "txt_lose").gameObject;
		r.pageCity = Child(view, "txt_city");
		r.btnRedeem = Button(view, "ibtn_redeem");
		// The redeem button gets a UIImageButtonSkinned and a BoxCollider, which the other buttons
		// in this file do not get here.
		r.btnRedeem.AddComponent<UIImageButtonSkinned>();
		r.btnRedeem.AddComponent<BoxCollider>();
		Label(r.btnRedeem, "text");
		foreach (string l in new[] { "coins", "gems", "txt_coins", "txt_dollars" })
			Label(view, l);
		Child(view, "img_ico_coins");
		Child(view, "img_ico_dollars");
		GameObject belt = Child(view, "belt");
		// p and r.beltProgress are the same BeltProgress component, which gets the two labels, the
		// UIFilledSprite fill and the icon.
		BeltProgress p = r.beltProgress = belt.AddComponent<BeltProgress>();
		p.progressValue = Label(belt, "txt_value");
		p.progressCount = Label(belt, "txt_count");
		p.filled = Child(belt, "fill").AddComponent<UIFilledSprite>();
		p.icon = Child(belt, "icon").AddComponent<UISprite>();
		// The belt also carries an Animation component.
		belt.AddComponent<Animation>();
		return view;
	}

	/// <summary>The page's two titles: the challenge after its category (the first is measured, with its font).</summary>
	static void Title(GameObject view)
	{
		ChallengePageTitle title = view.AddComponent<ChallengePageTitle>();
		// Only the first title's label gets a UIFont component on its own object; the second is a
		// plain label.
		UILabel label = Label(view, "txt_title");
		label.font = label.gameObject.AddComponent<UIFont>();
		title.pageTitle = label.gameObject;
		title.pageTitle2 = Label(view, "txt_title2").gameObject;
	}
}
