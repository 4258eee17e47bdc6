/*
 * Sets a two-part page title: the challenge name goes in pageTitle and the category name in
 * pageTitle2, placed to its left. Passing a null challenge hides both parts, and a category alone
 * hides the second part.
 */
using UnityEngine;

public class ChallengePageTitle : MonoBehaviour
{
	public GameObject pageTitle;

	public GameObject pageTitle2;

	public int pixelOffset = 10;

	public void SetTitle(Challenge challenge)
	{
		if (challenge != null)
		{
			string containerName = TextManager.GetText(challenge.CategoryId);
			string challengeName = TextManager.GetText(challenge.Description.id);
			this.SetTitle(containerName, challengeName);
		}
		else
		{
			this.pageTitle.SetActive(false);
			this.pageTitle2.SetActive(false);
		}
	}

	public void SetTitle(ChallengeCategory container)
	{
		UITools.SetLocalizedText(this.pageTitle, container.id, TextAlignment.Left);
		this.pageTitle2.SetActive(false);
	}

	/// <summary>
	/// Places pageTitle2 at pageTitle's x minus the printed width scaled by fontSize, minus
	/// pixelOffset. Example: x 0, printed width 3, fontSize 20 and offset 10 put it at -70.
	/// </summary>
	private void SetTitle(string containerName, string challengeName)
	{
		UITools.SetFormattedText(this.pageTitle, "|{0}", new object[]
		{
			challengeName
		});
		UITools.SetLabelText(this.pageTitle2, containerName, true);
		UILabel label = this.pageTitle.GetComponent<UILabel>();
		Vector2 printedSize = label.font.CalculatePrintedSize(label.text, false, UIFont.SymbolStyle.None);
		Vector3 localPosition = this.pageTitle2.transform.localPosition;
		localPosition.x = label.transform.localPosition.x - printedSize.x * label.font.fontSize - this.pixelOffset;
		this.pageTitle2.transform.localPosition = localPosition;
	}
}
