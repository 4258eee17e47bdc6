using UnityEngine;

/// <summary>
/// The popup a purchase opens when only coins are short (NotEnoughCredits.missingCoinsDialog): it
/// offers to pay the missing coins in gems (GameActivities.Converted). Confirming goes on with the
/// purchase, cancelling drops it.
/// </summary>
public class MissingCoinsDialog : MonoBehaviour
{
	public GameObject btnConfirm;
	public GameObject btnCancel;
	public UILabel txtMessage;

	void Start()
	{
		UIEventListener.Get(btnConfirm).onClick = go => Close(true);
		UIEventListener.Get(btnCancel).onClick = go => Close(false);
	}

	void RefreshContents()
	{
		VirtualCurrency.Credits converted = GameActivities.Converted;
		txtMessage.text = TextManager.GetFormattedText("TXT_alert_conversion", converted.coins, converted.gems);
	}

	void Close(bool convert)
	{
		UIManager.ClosePopup();
		if (convert)
			GameActivities.ConvertCurrency();
		else
			GameActivities.ResetConversion();
	}
}
