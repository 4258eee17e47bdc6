/*
 * Test scene that drives a boxing battle by hand through on-screen buttons, using a fake random
 * source. Start waits for the asset bundle manager to report ready before Init runs. Init sets up
 * the game database and character manager, builds two light dummy fighters and wires them into a
 * ChallengeBattle and BattleLogic. Until Init runs, logic is null, so OnGUI draws nothing. Each
 * fighter's strategy is picked from a grid, and the buttons restart, open rounds and simulate
 * exchanges.
 */
using UnityEngine;
using System.Collections;

public class TestBoxingRules : MonoBehaviour {
	private ChallengeBattle battle;
	private BoxingRules.CombatTables tables;
	private BoxingRules.BattleLogic logic;
	private PunchEvent ev;
	private FakeRng fakeRng;


	/// <summary>
	/// Grid labels; the selected index is cast straight to BoxingRules.Strategy, so their order
	/// must match the enum's numeric values.
	/// </summary>
	string[] strategies = new string[]{ "O", "D", "B", "C", "T" };

	public TestBoxingRules() {
	}
	// Use this for initialization
	IEnumerator Start () {
		SingletonMonobehavior<AssetBundleManager>.CreateInstance ();
		// Polls once per frame, so no singleton is created before asset bundles are ready.
		while (!SingletonMonobehavior<AssetBundleManager>.Instance.isInitialized) {
			yield return null;		
		}
		Init ();
	}

	private void Init() {
		Singleton<GameDatabase>.CreateInstance();
		Singleton<GameDatabase>.Instance.Init ();
		Singleton<GameDatabase>.Instance.LoadSimulationData ();


		Singleton<CharacterManager>.CreateInstance();
		Singleton<CharacterManager>.Instance.Initialize ();


		var f1 = CharacterManager.CreateCharacter ();
		f1.id = "PLAYER";
		f1.Name = "CHARACTER_DUMMY_1";
		f1.Alias = "DUMMY_ALIAS_1";
		f1.Weight = "LIGHT";

		// Both fighters get 50 XP in every stat before ComputeTrainingLevel, so they differ only
		// in id, name and alias.
		foreach (var stat in f1.GetStats()) {
			stat.Value.SetCurrentXp(50);
		}
		f1.ComputeTrainingLevel ();

		var f2 = CharacterManager.CreateCharacter ();
		f2.id = "CHAR002";
		f2.Name = "CHARACTER_DUMMY_2";
		f2.Alias = "DUMMY_ALIAS_2";
		f2.Weight = "LIGHT";

		foreach (var stat in f2.GetStats()) {
			stat.Value.SetCurrentXp(50);
		}
		f2.ComputeTrainingLevel ();

		fakeRng = new FakeRng ();
		tables = Singleton<GameDatabase>.Instance.CombatTables;

		battle = new ChallengeBattle ();

		logic = new BoxingRules.BattleLogic ();
		ev = new PunchEvent ();

		battle.InitTest (f1, f2, 0, 1000, false);
		logic.Init (battle, fakeRng);

		logic.tutorialMode = false;
	}		

	void OnGUI() {
		if (logic != null) {
			battle.fighter1.attack =  (BoxingRules.Strategy)GUILayout.SelectionGrid((int)battle.fighter1.attack, strategies, 5);
			battle.fighter2.attack =  (BoxingRules.Strategy)GUILayout.SelectionGrid((int)battle.fighter2.attack, strategies, 5);

			if (GUILayout.Button ("Restart")) {
				logic.Restart ();
			}

			// Disabled after NUM_ROUNDS rounds or a KO; GUI.enabled carries on to the controls
			// drawn after it.
			GUI.enabled = !(logic.round >= logic.consts.NUM_ROUNDS || logic.ko);
			if (GUILayout.Button ("New Round")) {
				logic.InitNewRound ();
			}


			GUI.enabled = logic.roundStarted;
			if (GUILayout.Button ("SimulateAction")) {
				ev.ResetAttack ();
				ev.ResetDefense ();	

				// A false result means KO or a completed round, so the round is closed.
				if(!StartNewAction (ev)) {
					logic.EndRound();

				}
			}
		}
	}

	/// <summary>
	/// One exchange with a random attacker, as BattleLogic once did it; false once the round is over.
	/// </summary>
	bool StartNewAction(PunchEvent ev) {
		if (logic.ko || logic.CheckRoundCompleted()) return false;
		// D100 of 50 or less makes fighter 0 attack; XOR with 1 maps the defender index 0 to 1 and
		// 1 to 0.
		Fighter a = logic.GetFighter(logic.D100() <= 50 ? 0 : 1), d = logic.GetFighter(a.index ^ 1);
		logic.StartNewAttack(ev.attack, a);
		logic.StartNewDefense(ev.defense, d);
		logic.DamageAndKo(d, ev.attack, ev.defense);
		return true;
	}

	class FakeRng : IRandomGenerator {
		float[] sequence;
		int n;

		public FakeRng() {
			sequence = new float[10];
			n = 0;
			// Default cycle is 0, 0.1, ..., 0.9.
			for(int i = 0; i < sequence.Length; i++)
				sequence[i] =  i * 0.1f;
		}

		public float value { 
			// Makes every later Random call return this one constant.
			set {
				for(int i = 0; i < sequence.Length; i++)
					sequence[i] =  value;
			}
		}

		public float[] seq {
			get { return sequence;}
			// A new sequence restarts reading from its first entry.
			set { sequence = value; n = 0; }
		}

		public void restart() {
			n = 0;
		}

		public float Random() {
			var c = sequence[n];
			// Wraps at the end, so after entry 9 comes entry 0 again.
			n = (n + 1)%sequence.Length; 
			return c;
		}


		public float ExpoVariate(float lambda) {
			Debug.Log ("[FAKE RNG] Not Implemented");
			// Ignores lambda; a draw of 0.4 returns its square root.
			return Mathf.Sqrt(Random());
		}

		public void Seed(long seed) {
			Debug.Log ("[FAKE RNG] Seed: " + seed.ToString());
		}

		public int Range(int min, int max) {
			// Max is inclusive: min 1, max 3 and draw 0.9 give 1 + floor(3 × 0.9) = 3.
			return min + Mathf.FloorToInt((max - min +1f)*Random());
		}

		public float Range(float min, float max) {
			// Same formula as the int overload, so the result is always min plus a whole number.
			return min + Mathf.FloorToInt((max - min +1f)*Random());		
		}

	}

}
