/*
 * Displays the simulation's knockout count on a label, rewriting it only when the integer changes;
 * Init must precede Update.
 */
using UnityEngine;

public class HUDCountdown : MonoBehaviour 
{
	private BoxingSimulation _sim;
	public UILabel timer;

	private int _prevCount;

	public void Init(BoxingSimulation sim)
	{
		_sim = sim;
		_prevCount = 0;
		timer.text = string.Empty;
	}

	void Update()
	{
		int time = _sim.koCounter();
		if (time != _prevCount)
		{
			UITools.SetLabelValue(timer, time);
			_prevCount = time;
		}
	}
}
