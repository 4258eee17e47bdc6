/*
 * Nickname dialog whose validator drops emojis, refuses characters that would overflow the label
 * width, and shows a length error while the text is too short. Submitting sends ChangeNickName
 * only for a long enough name that differs from the stored one. Success saves the name and closes
 * the view; failure shows an error and keeps the view open.
 */
using UnityEngine;
using System;
using System.Text;

public class ChangeUsername : MonoBehaviour {

    public UIImageButtonEx btnConfirm;
    public UILabel txtError;
    public UIInput inputField;
    public GameObject listener;
    /// <summary>
    /// A name must be longer than this, so at least four characters.
    /// </summary>
    public const int MIN_USER_NICK_CHARS = 3;

    void Start() {
        inputField.GetComponent<UIInput>().validator = ValidNick;
        UIEventListener.Get(btnConfirm.gameObject).onClick = OnSubmitNick;
    }

    public void RefreshContents() {
        inputField.text = Singleton<PlayerData>.Instance.Player.playerName;
        txtError.gameObject.SetActive(false);

        UIInputFilter.InitFilter(); //Carga de la pila de emojis (o lo actualiza si está ya la versión reciente)
    }

    public void OnClosing()
    {
        SingletonMonobehavior<Tutorial>.Instance.MainTutorial.Next();
    }

    /// <summary>
    /// Returns the character to accept it, or '\0' to reject it; surrogate halves and already
    /// rejected characters pass through without the width and length checks. Example: with "ab"
    /// typed, adding 'c' gives 3 characters and shows the error; adding 'd' after that gives 4 and
    /// hides it.
    /// </summary>
    public char ValidNick(StringBuilder current, char ch) {
        ch = UIInputFilter.EmojiFilter(current, ch); //Se eliminan Emojis si es que el jugador lo intenta
        if(Char.IsHighSurrogate(ch) || ch == '\0') //IsHighSurrogate se usa en emojis con más de 16bits y es para que entre en un char
        {
            return ch; // Si es un emoji o sobra el espacio, no cambia.
        }
        else
        {
            string invalid = current.ToString() + ch;

            Vector2 size = inputField.label.font.CalculatePrintedSize(invalid, false, UIFont.SymbolStyle.None);
            // Printed width scaled by the label's local x scale so it can be compared with
            // lineWidth.
            float lenght = size.x * inputField.label.cachedTransform.localScale.x;
            if (invalid.Length <= MIN_USER_NICK_CHARS) {
                txtError.gameObject.SetActive(true);
                UITools.SetLocalizedFormattedText(txtError, "TXT_error_boxer_name_length", MIN_USER_NICK_CHARS);
            } else {
                txtError.gameObject.SetActive(false);
            }

            if (lenght < inputField.label.lineWidth)
                return ch;

            return '\0';
        }
    }

    public void OnSubmitNick(GameObject btn) {
        string text = inputField.GetComponent<UIInput>().text;
        if (text.Length <= MIN_USER_NICK_CHARS) {
            txtError.gameObject.SetActive(true);
            UITools.SetLocalizedFormattedText(txtError, "TXT_error_boxer_name_length", MIN_USER_NICK_CHARS);
        } else if (text != Singleton<PlayerData>.Instance.Player.playerName) {
            txtError.gameObject.SetActive(false);
            ChangeNickName command = new ChangeNickName(text);
            command.OnComplete += OnNickChanged;
            command.OnFailure += OnNickChangeFailed;
            command.Send();
            Analytics.SendOptionalEvent(Analytics.EventArea.NULL, "TUTORIAL", "Step2.1_op_ChangeName", true);
        } else {
            UIManager.CloseView(this.gameObject);
        }
    }

    void OnNickChanged(AsyncCommand command) {
        // Stores the field's text at completion time, not the text captured when the command was
        // sent.
        Singleton<PlayerData>.Instance.Player.playerName = inputField.GetComponent<UIInput>().text;
        Singleton<PlayerData>.Instance.Player.SaveToPrefs(null);
        UIManager.CloseView(this.gameObject);
    }

    void OnNickChangeFailed(AsyncCommand command) {
        txtError.gameObject.SetActive(true);
        UITools.SetLocalizedText(txtError, "TXT_error_gym_name", 0);
    }
}
