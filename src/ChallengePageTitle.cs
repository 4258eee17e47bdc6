using UnityEngine;

public class ChallengePageTitle : MonoBehaviour
{
	public GameObject pageTitle;

	public GameObject pageTitle2;

	public int pixelOffset = 10;

	/// <summary>
	/// A null challenge hides both title labels.
	/// </summary>
	public void SetTitle(Challenge challenge)
	{
		if (challenge != null)
		{
			string text = TextManager.GetText(challenge.CategoryId);
			string text2 = TextManager.GetText(challenge.Description.id);
			this.SetTitle(text, text2);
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
	/// Draws the challenge name after a bar and puts the category name to its left.
	/// </summary>
	private void SetTitle(string containerName, string challengeName)
	{
		UITools.SetFormattedText(this.pageTitle, "|{0}", new object[]
		{
			challengeName
		});
		UITools.SetLabelText(this.pageTitle2, containerName, true);
		UILabel component = this.pageTitle.GetComponent<UILabel>();
		Vector2 vector = component.font.CalculatePrintedSize(component.text, false, UIFont.SymbolStyle.None);
		Vector3 localPosition = this.pageTitle2.transform.localPosition;
		// Printed size is per unit of font size, so it is scaled by fontSize; pixelOffset keeps a
		// gap between the two labels.
		localPosition.x = component.transform.localPosition.x - vector.x * (float)component.font.fontSize - (float)this.pixelOffset;
		this.pageTitle2.transform.localPosition = localPosition;
	}
}
