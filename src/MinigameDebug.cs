/*
 * Writes each counter from a MiniGameScore into the UILabel on the child with the matching name,
 * looking the children up again on every call.
 */
using UnityEngine;

public class MinigameDebug : MonoBehaviour {

public void OnStatsUpdate(MiniGameScore score) {
	transform.FindChild("perfect").GetComponent<UILabel>().text = score.PerfectHit.ToString();
	transform.FindChild("good").GetComponent<UILabel>().text = score.GoodHit.ToString();
	transform.FindChild("normal").GetComponent<UILabel>().text = score.NormalHit.ToString();
	transform.FindChild("poor").GetComponent<UILabel>().text = score.PoorHit.ToString();
	transform.FindChild("miss").GetComponent<UILabel>().text = score.Misses.ToString();
	transform.FindChild("points").GetComponent<UILabel>().text = score.Points.ToString();
	transform.FindChild("totals").GetComponent<UILabel>().text = score.Total.ToString();
	// The mean rank is shown with two decimals, e.g. 2.5 shows as 2.50.
	transform.FindChild("mean").GetComponent<UILabel>().text = score.MeanRankValue().ToString("F2");
}
}
