using UnityEngine;

/// <summary>
/// Helpers that fill NGUI labels and sprites. A target is the widget itself, or a GameObject or
/// Transform whose widget is on it or below it (inactive ones included); the forms with a path
/// first take the child at that path.
/// </summary>
public static class UITools {

	static Transform Tr(Object o) {
		return o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
	}

	static Transform At(Object root, string path) {
		return Tr(root).Find(path);
	}

	static T Widget<T>(Object o) where T : Component {
		return o as T ?? Tr(o).GetComponentsInChildren<T>(true)[0];
	}

	// ---- labels

	/// <summary>forceChange only spares NGUI a redraw of an unchanged text; the text is set either way.</summary>
	public static void SetLabelText(Object t, string text, bool forceChange = false, bool toLower = false) {
		Widget<UILabel>(t).text = toLower ? text.ToLower() : text;
	}

	public static void SetLabelText(Object root, string path, string text, bool forceChange = false) {
		SetLabelText(At(root, path), text);
	}

	public static void SetEmptyText(Object t) {
		SetLabelText(t, "");
	}

	public static void SetEmptyText(Object root, string path) {
		SetLabelText(At(root, path), "");
	}

	public static void SetLocalizedText(Object t, string key, int subIndex = 0) {
		SetLabelText(t, TextManager.GetSubText(key, subIndex));
	}

	public static void SetLocalizedText(Object t, string key, TextAlignment align) {
		SetLocalizedText(t, key);
	}

	public static void SetLocalizedText(Object root, string path, string key, int subIndex = 0) {
		SetLocalizedText(At(root, path), key, subIndex);
	}

	public static void SetLocalizedText(Object root, string path, string key, TextAlignment align) {
		SetLocalizedText(At(root, path), key);
	}

	public static void SetLocalizedFormattedText(Object t, string key, params object[] args) {
		SetLabelText(t, TextManager.GetFormattedText(key, args));
	}

	/// <summary>The path form takes a Transform only, so a GameObject or label with string arguments binds to the form above.</summary>
	public static void SetLocalizedFormattedText(Transform root, string path, string key, params object[] args) {
		SetLocalizedFormattedText(At(root, path), key, args);
	}

	public static void SetFormattedText(Object t, string format, params object[] args) {
		SetLabelText(t, string.Format(format, args));
	}

	public static void SetFormattedText(Transform root, string path, string format, params object[] args) {
		SetFormattedText(At(root, path), format, args);
	}

	public static void SetLabelValue(Object t, object value) {
		SetLabelText(t, value.ToString());
	}

	public static void SetLabelValue(Object root, string path, object value) {
		SetLabelValue(At(root, path), value);
	}

	public static void SetLabelIncrement(Object t, int value) {
		SetLabelText(t, FormatIncString(value));
	}

	public static void SetLabelIncrement(Object root, string path, int value) {
		SetLabelIncrement(At(root, path), value);
	}

	public static void SetLabelDecrement(Object root, string path, int value) {
		SetLabelText(At(root, path), FormatDecString(value));
	}

	public static void SetLabelIncrementPercent(Object t, int value) {
		SetLabelText(t, FormatIncString(value) + "%");
	}

	public static void SetLabelIncrementPercent(Object root, string path, int value) {
		SetLabelIncrementPercent(At(root, path), value);
	}

	public static void SetLabelPercent(Object t, int value) {
		SetLabelText(t, value + "%");
	}

	/// <summary>Time left, as TimerHelper.FormatTime writes it.</summary>
	public static void SetLabelTime(Object t, int seconds) {
		SetLabelText(t, TimerHelper.FormatTime(seconds));
	}

	/// <summary>Name "Alias".</summary>
	public static void SetCharacterName1Row(Object root, string path, string name, string alias) {
		SetLabelText(At(root, path), name + " \"" + alias + "\"");
	}

	/// <summary>The name, and "Alias" on the row below.</summary>
	public static void SetCharacterName2Row(Object t, string name, string alias) {
		SetLabelText(t, name + "\n\"" + alias + "\"");
	}

	public static void SetCharacterName2Row(Object root, string path, string name, string alias) {
		SetCharacterName2Row(At(root, path), name, alias);
	}

	/// <summary>"+5" / "-5" (0 as "0").</summary>
	public static string FormatRelValue(int value) {
		return value.ToString("+0;-0;0");
	}

	public static string FormatIncString(int value) {
		return "+" + value;
	}

	public static string FormatDecString(int value) {
		return "-" + value;
	}

	// ---- price and prize widgets: a "coins" and a "gems" child, each with its label

	public static void FillCreditsGain(Object t, int coins, int gems) {
		Fill(t, coins, gems, true, "+");
	}

	public static void FillCreditsGain(Object t, GenericReward reward) {
		Fill(t, reward.coins, reward.gems, true, "+");
	}

	public static void FillSingleCreditsGain(Object t, int coins, int gems) {
		Fill(t, coins, gems, false, "+");
	}

	public static void FillSinglePrice(Object t, VirtualCurrency.Credits price) {
		Fill(t, price.coins, price.gems, false, "");
	}

	public static void FillSinglePrice(Object t, int coins, int gems) {
		Fill(t, coins, gems, false, "");
	}

	public static void FillPrice(Object t, VirtualCurrency.Credits price) {
		Fill(t, price.coins, price.gems, true, "");
	}

	/// <summary>
	/// Gems show when there are any. Coins show when there are any and both may show, or when no
	/// gems show, so an amount of nothing reads 0 coins.
	/// </summary>
	static void Fill(Object t, int coins, int gems, bool both, string sign) {
		bool g = gems > 0, c = !g || both && coins > 0;
		SetActive(t, "coins", c);
		SetActive(t, "gems", g);
		SetLabelText(t, "coins", sign + coins);
		SetLabelText(t, "gems", sign + gems);
	}

	// ---- objects and sprites

	public static void SetActive(Object root, string path, bool active = true) {
		At(root, path).gameObject.SetActive(active);
	}

	/// <summary>The size flags only affect drawing; the sprite name is what is kept.</summary>
	public static void ChangeSprite(Object t, string spriteName, bool fixToParentHeight = false, bool setNativeSize = false, bool forceChange = false, bool changeWidgetToTextureSize = false) {
		Widget<UISprite>(t).spriteName = spriteName;
	}

	public static void ChangeSpriteAtPath(Object root, string path, string spriteName, bool fixToParentHeight = false) {
		ChangeSprite(At(root, path), spriteName);
	}
}
