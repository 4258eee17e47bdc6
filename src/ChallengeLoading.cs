/*
 * Plays a loading sequence listing every match of the current character's challenges. If the
 * challenges are not loaded yet, it requests them and waits for OnChallengesLoaded. It then
 * flattens all matches into one list and slides rows in one at a time. Rows are reused cyclically
 * from the children of matches, and the grid scrolls up a cell whenever the next row would fall
 * below the clipping panel. A spinner is pushed for the whole sequence and popped just before
 * parents receive OnChallengeLoadingCompleted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ChallengeLoading : MonoBehaviour 
{
	public Transform matches;

    public GameObject rightAnchor;
	public float yScrollTime;
	public float afterLastMatch = 2f;
	public float tweenTime = 0.5f;
	public float delay = 0.75f;

	public Vector3 yStartPos = new Vector3(-600, 162, 0);

	private void RefreshContents()
	{
		var boxer = CharacterManager.CurrentCharacter();
        var category = Singleton<ChallengeManager>.Instance.GetContainerForCharacter(boxer);
        base.GetComponent<ChallengePageTitle>().SetTitle(category);

        var containerData = Singleton<ChallengeManager>.Instance.GetChallengesArray(boxer);
        if (containerData.Count == 0)
        {
            Singleton<ChallengeManager>.Instance.LoadMatches(boxer, category);
            // OnLoadCompleted unsubscribes itself, so each load request sets the page up once.
            Singleton<ChallengeManager>.Instance.OnChallengesLoaded += this.OnLoadCompleted;
            this.matches.gameObject.SetActive(false);
        }
        else
        {
            this.SetupPage();
        }
	}

    private void OnLoadCompleted()
    {
        Singleton<ChallengeManager>.Instance.OnChallengesLoaded -= this.OnLoadCompleted;
        this.SetupPage();
    }

    private void SetupPage()
    {
        var manager = Singleton<ChallengeManager>.Instance;
        var containerData = manager.GetChallengesArray(CharacterManager.CurrentCharacter());
        // 20 is only the initial capacity; the list grows as needed.
        var allFights = new List<MatchData>(20);

        foreach (var challenge in containerData)
        {
            for (int i = 0; i < challenge.NumMatches; i++)
            {
                // Stores the match's index within its own challenge; the row displays it as i + 1.
                allFights.Add(new MatchData(challenge.GetMatch(i), i));
            }
        }
        StartCoroutine(SequenceCoro(allFights));
    }

	private class MatchData
	{
		public Character boxer;
		public int match;
		public MatchData(Character character, int index)
		{
			boxer = character;
			match = index;
		}
	}

	private DG.Tweening.Tweener CreateTween(Transform child, float startPosX, float startPosY)
	{
		Vector3 pos = Vector3.zero; 
		pos.y = startPosY;
		child.transform.localPosition = pos;
		
		// The row starts at local x 0 and moves to -startPosX, which cancels the grid's x offset.
		// For example, yStartPos.x -600 with the anchor at 400 gives startPosX -200, so the row
		// ends at local 200, which is x 0 in the grid's parent.
		DG.Tweening.Tweener tw = child.DOLocalMoveX(-startPosX, tweenTime);
		tw.SetEase(DG.Tweening.Ease.InQuad);

		return tw;
	}

	private IEnumerator SequenceCoro (List<MatchData> all_fights)
	{
        UIManager.Instance.Spinner.Push();

		matches.gameObject.SetActive(true);

        Vector3 startPos = this.yStartPos;
        startPos.x += this.rightAnchor.transform.localPosition.x;
		matches.localPosition = startPos;
		foreach(Transform t in matches)
		{
			t.localPosition = Vector3.zero;
		}

		float cellSize = matches.GetComponent<UIGrid>().cellHeight;

		Vector4 cr = matches.GetComponentInParent<UIPanel>().clipRange;

		// cr.w is the clip height, so half of it below zero is used as the bottom edge.
		float bottomBorder = -cr.w / 2f;
		float lastBottom = matches.localPosition.y;

		for(int i = 0; i < all_fights.Count; ++i)
		{
			if(i == 0)
			{
				// The first row's centre is half a cell below the grid top, and each later row is
				// one full cell lower. With a start of 162 and cellSize 100 this gives 112, 12,
				// -88 and so on.
				lastBottom -= cellSize / 2f;
			}
			else
			{
				lastBottom -= cellSize;
			}

			if(lastBottom < bottomBorder)
			{
				// Scrolls the whole grid up one cell relative to its position, and waits for that
				// before placing the row.
				DG.Tweening.Tweener tw = matches.DOLocalMoveY(cellSize, yScrollTime).SetRelative();
				while(tw.IsPlaying())
					yield return null;
				lastBottom -= cellSize;
			}

			// Children are reused in turn; with 5 children, the sixth match reuses child 0.
			Transform nextChild = matches.GetChild(i % matches.childCount);
            nextChild.GetComponent<ChallengeLoadingRow>().RefreshContents(all_fights[i].boxer, all_fights[i].match);

			DG.Tweening.Tweener tween = CreateTween(nextChild, startPos.x, -cellSize*i);
			tween.Play();
			
			while(tween.IsPlaying())
				yield return null;
		}
		
		// Keeps the finished list on screen for afterLastMatch seconds before continuing.
		yield return new WaitForSeconds(afterLastMatch); 

        UIManager.Instance.Spinner.Pop();

		Continue();
	}

	private void Continue()
	{
	    SendMessageUpwards("OnChallengeLoadingCompleted");
	}
}
