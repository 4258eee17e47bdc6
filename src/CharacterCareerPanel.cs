/// <summary>
/// Shows a character's career totals by writing each counter as text into a named child UILabel;
/// RefreshData takes the career stats from a character and hands them to RefreshStats.
/// </summary>
public class CharacterCareerPanel : UnityEngine.MonoBehaviour
{
    public void RefreshData(Character character)
    {
        CharacterCareer career = character.career;
        this.RefreshStats(career.stats);
    }

    /// <summary>
    /// Every child name looked up here must exist under this transform and carry a UILabel
    /// component. tournamentWins is not displayed.
    /// </summary>
    public void RefreshStats(CharacterStats stats)
    {
        base.transform.FindChild("txt_wins_value").GetComponent<UILabel>().text = stats.totalWins.ToString();
        base.transform.FindChild("txt_winsKO_value").GetComponent<UILabel>().text = stats.totalWinsKO.ToString();
        base.transform.FindChild("txt_losses_value").GetComponent<UILabel>().text = stats.totalLosses.ToString();
        base.transform.FindChild("txt_lossesKO_value").GetComponent<UILabel>().text = stats.totalLossesKO.ToString();
        base.transform.FindChild("txt_rounds_value").GetComponent<UILabel>().text = stats.totalRounds.ToString();
        base.transform.FindChild("txt_coins_value").GetComponent<UILabel>().text = stats.totalCoins.ToString();
        base.transform.FindChild("txt_gems_value").GetComponent<UILabel>().text = stats.totalGems.ToString();
    }
}
