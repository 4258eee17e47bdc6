/*
 * Contract for a minigame controller: play a configuration, expose time left and score.
 */
using UnityEngine;

public interface IGameController
{
	void Play(MinigameConfiguration config);

	float TimeLeft { get; }
	MinigameConfiguration Config { get; set; }
	MiniGameScore Score { get; }
}
