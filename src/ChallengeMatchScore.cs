/*
 * Animates and details the match score on the results screen. Setup stores the results and gym
 * power. Only on a player win does it start ScoreAnimation: the base score fades in and slides
 * down, then the gym power does the same, then the final score fades in and stays. ToggleDetails
 * fills the breakdown panel on first open, and OnDisable stops any running animation.
 */
using System.Collections;
using UnityEngine;

public class ChallengeMatchScore : MonoBehaviour
{
	public GameObject scoreObject;

	public GameObject gymPower;

	public GameObject btnDetails;

	private int scoreBase;

	private int finalScore;

	private float power;

	private ChallengeMatchResults results;

	private bool detailsSet;

	public Transform scoreDetails;

	public float showScoreTime;

	public float fadeTime = 0.2f;

	public float restTime = 0.3f;

	public float moveTime = 0.5f;

	public void Setup(ChallengeMatchResults matchResults, float pow)
	{
		this.results = matchResults;
		this.power = pow;
		this.detailsSet = false;
		this.scoreDetails.gameObject.SetActive(false);
		if (this.results.winner == 0)
		{
			// Started by name; StopAllCoroutines in OnDisable also stops it and its nested steps.
			base.StartCoroutine("ScoreAnimation");
		}
		else
		{
			// On a loss the animation object and details button are hidden, and ToggleDetails
			// ignores calls.
			UITools.SetActive(base.transform, "score_anim", false);
			this.btnDetails.SetActive(false);
		}
	}

	public void ToggleDetails()
	{
		if (this.results.winner == 0)
		{
			if (this.scoreDetails.gameObject.activeSelf)
			{
				this.scoreDetails.gameObject.SetActive(false);
			}
			else
			{
				this.scoreDetails.gameObject.SetActive(true);
				// detailsSet keeps the labels from being rebuilt; Setup clears it so new results
				// are shown.
				if (!this.detailsSet)
				{
					this.SetDetails();
				}
				if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
				{
					Analytics.SendOptionalEvent(Analytics.EventArea.NULL, "TUTORIAL", "Step15.1_op_MatchScore", true);
				}
				else
				{
					Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_RESULTS", new object[]
					{
						"Score"
					});
				}
			}
		}
	}

	private void OnDisable()
	{
		base.StopAllCoroutines();
	}

	private void SetDetails()
	{
		UITools.SetLabelValue(this.scoreDetails, "round_score/txt_value", this.results.roundWinScore);
		UITools.SetLabelValue(this.scoreDetails, "attack_bonus/txt_value", this.results.attackBonus);
		UITools.SetLabelValue(this.scoreDetails, "defense_bonus/txt_value", this.results.defenseBonus);
		UITools.SetLabelValue(this.scoreDetails, "ko_bonus/txt_value", this.results.koBonus);
		// The sum line shows the bonus total: matchScore minus matchScoreBase.
		UITools.SetLabelValue(this.scoreDetails, "txt_sum", this.results.matchScore - this.results.matchScoreBase);
		UITools.SetLabelText(this.scoreDetails, "gym/txt_value", GymPower.ToPercent(this.power), false);
		this.detailsSet = true;
	}

	private void ShowScore()
	{
		this.scoreObject.SetActive(true);
		UITools.SetLocalizedText(this.scoreObject.transform, "txt_score", "TXT_score", TextAlignment.Left);
		UITools.SetLabelText(this.scoreObject.transform, "txt_score_value", this.results.matchScoreBase.ToString(), false);
	}

	private void ShowFinalScore()
	{
		this.scoreObject.SetActive(true);
		UITools.SetLocalizedText(this.scoreObject.transform, "txt_score", "TXT_score", TextAlignment.Left);
		UITools.SetLabelText(this.scoreObject.transform, "txt_score_value", this.results.matchScore.ToString(), false);
	}

	private void HideScore()
	{
		this.scoreObject.SetActive(false);
	}

	private void ShowGymPower()
	{
		this.gymPower.SetActive(true);
		UITools.SetLabelText(this.gymPower, GymPower.ToString(this.power), true);
	}

	private void HideGymPower()
	{
		this.gymPower.SetActive(false);
	}

	/// <summary>
	/// Puts the element back at y = 0, then raises the alpha of every child widget from 0 to 1 in
	/// CrossFadeUp steps paced by fadeTime. When moveAway is set, it waits restTime and slides down
	/// at 100 / moveTime units per second. Example: moveTime 0.5 gives 200 units per second and
	/// reaches -100 after about half a second; the last frame may pass slightly below -100.
	/// </summary>
	private IEnumerator ElementAnim(GameObject go, bool moveAway)
	{
		float alpha = 0f;
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		Vector3 pos = go.transform.localPosition;
		pos.y = 0f;
		go.transform.localPosition = pos;
		while (alpha < 1f)
		{
			alpha = Mixamo.Util.CrossFadeUp(alpha, this.fadeTime);
			foreach (UIWidget uiwidget in widgets)
			{
				uiwidget.alpha = alpha;
			}
			yield return null;
		}
		if (moveAway)
		{
			yield return new WaitForSeconds(this.restTime);
			while (pos.y > -100f)
			{
				pos.y -= 100f * (Time.deltaTime / this.moveTime);
				go.transform.localPosition = pos;
				yield return null;
			}
		}
		yield break;
	}

	/// <summary>
	/// Each step waits on a nested StartCoroutine, so score, gym power and final score play
	/// strictly one after another.
	/// </summary>
	private IEnumerator ScoreAnimation()
	{
		this.ShowScore();
		this.HideGymPower();
		yield return base.StartCoroutine(this.ElementAnim(this.scoreObject, true));
		this.HideScore();
		this.ShowGymPower();
		yield return base.StartCoroutine(this.ElementAnim(this.gymPower, true));
		this.HideGymPower();
		this.ShowFinalScore();
		yield return base.StartCoroutine(this.ElementAnim(this.scoreObject, false));
		yield break;
	}
}
