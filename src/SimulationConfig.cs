/*
 * Holds the settings for one fight simulation: the challenge, the mode and the tutorial flags.
 */
using UnityEngine;

public class SimulationConfig {
	public enum SimulationMode { ChallengeMode, BettingMode }
	public Challenge currentChallenge;
	public SimulationMode mode;
	public bool tutorialMode;
	public bool showCombatTutor;
}
