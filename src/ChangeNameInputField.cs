/*
 * Input field that loads the emoji filter on Start and installs it as its own validator.
 */
using UnityEngine;

public class ChangeNameInputField : UIInput {

    void Start() {
        UIInputFilter.InitFilter();
        this.GetComponent<UIInput>().validator = UIInputFilter.EmojiFilter;
    }
}
