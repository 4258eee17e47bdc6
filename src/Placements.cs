/*
 * Fetches placements from the server and shows named ones in PlacementDialog. RequestContents
 * returns an unsent GET command. Its completion parses each JSON entry into a Placement keyed by
 * name. ShowMainMenu and ShowAnnoucement open the dialog only for a stored, active placement and
 * attach the caller's close callback, returning whether it was shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PersistentUpdate;
using BC_Json;
using DIVVY;

public class Placements : Singleton<Placements> {
	#region innerclasses
	public class Placement {
		
		public string text;
		public string link;
		
		public string name;
		public string uid;
		public bool active;

		public Action onClosedCallback;
		/// <summary>
		/// Lets the dialog pass link clicks back through OnActionLink.
		/// </summary>
		public readonly Placements manager;

		public Placement(Placements _manager) {
			manager = _manager;
		}
		
		public void FromJSON(System.Object data) {
			JsonObject placement = data as JsonObject;
		
			// Absent keys fall back to the given defaults: null strings and active false.
			uid = placement.ParseString("contentId",null); 
			name = placement.ParseString("name",null);
			text = placement.ParseString("text",null);
			
			link = placement.ParseString("link",null);
			
			active = placement.ParseBool("active",false);
		}

	}
	#endregion

	public const string MAIN_MENU_PLC = "MainMenu";
	public const string ANNOUNCE_PLC = "Announce";

	private SortedList<string, Placement> placements;

	public Placements() {
		placements = new SortedList<string, Placement>();
	}

	public AsyncCommand RequestContents() {
		ChallengeCommand req = new ChallengeCommand(HttpVerb.Get, "/me/placements");
		req.OnComplete += HandleOnComplete;
		return req;
	}

	public static bool ShowMainMenu(Action onClosed) {
		Placements.Placement main = Placements.Instance.ShowPlacement(MAIN_MENU_PLC);
		if(main != null) {
			// Attached after SetContent, but the dialog reads it only on close, so it is in place
			// by then.
			main.onClosedCallback = onClosed;
			return true;
		}
		
		return false;
	}

	public static bool ShowAnnoucement(Action onClosed) {
		Placements.Placement annnounce = Placements.Instance.ShowPlacement(ANNOUNCE_PLC);
		if(annnounce != null) {
			annnounce.onClosedCallback = onClosed;
			return true;
		}

		return false;
	}

	public void OnActionLink(Placements.Placement p) {
	}

	private Placement ShowPlacement(string name) {
		GameObject dialog = UIManager.Find("dialogs/PlacementDialog");
		if(placements.ContainsKey(name)) {
			Placement placement = placements[name];
			if(placement.active) {
				PlacementDialog panel = dialog.GetComponent<PlacementDialog>();
				panel.SetContent(placement);
				return placement;
			}
		}

		return null;
	}

	private void HandleOnComplete (AsyncCommand obj) {
		JsonList placements = obj.GetJsonList();
		foreach (object placement in placements) {
			Placement p = new Placement(this);
			p.FromJSON (placement);
			// SortedList.Add throws on a key already present or a null key, so names must be
			// unique across completions.
			this.placements.Add(p.name, p);
		}
	}
}
