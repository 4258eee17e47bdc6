/*
 * Forwards a contents refresh to the username editor.
 */
using UnityEngine;

public class OptionsController : MonoBehaviour
{
	public ChangeUsername userName;

	private void RefreshContents()
	{
		userName.RefreshContents();
	}
}
