/// <summary>
/// Keeps a character's running career totals as plain integer counters. FromJSON fills them from
/// server data, and MatchWon, MatchLost and UpdateEarnings then add to them as matches end. Unlike
/// the other totals, tournamentWins is also zeroed by Character.ResetTournamentStats when a
/// tournament is reset.
/// </summary>
public class CharacterStats
{
    public int totalWins;

    public int totalLosses;

    public int totalWinsKO;

    public int totalLossesKO;

    public int totalRounds;

    public int totalCoins;

    public int totalGems;

    public int tournamentWins;

    public CharacterStats()
    {
        this.totalWins = 0;
        this.totalLosses = 0;
        this.totalWinsKO = 0;
        this.totalLossesKO = 0;
        this.totalRounds = 0;
        this.totalCoins = 0;
        this.totalGems = 0;
        this.tournamentWins = 0;
    }

    public CharacterStats(CharacterStats stats)
    {
        this.totalWins = stats.totalWins;
        this.totalLosses = stats.totalLosses;
        this.totalWinsKO = stats.totalWinsKO;
        this.totalLossesKO = stats.totalLossesKO;
        this.totalRounds = stats.totalRounds;
        this.totalCoins = stats.totalCoins;
        this.totalGems = stats.totalGems;
    }

    public void FromJSON(BC_Json.JsonObject jsonData)
    {
        this.totalWins = jsonData.ParseInt("totalWins");
        this.totalLosses = jsonData.ParseInt("totalLosses");
        this.totalWinsKO = jsonData.ParseInt("totalWinsKO");
        this.totalLossesKO = jsonData.ParseInt("totalLossesKO");
        this.totalRounds = jsonData.ParseInt("totalRounds");
        this.totalCoins = jsonData.ParseInt("totalCoins");
        this.totalGems = jsonData.ParseInt("totalGems");
        this.tournamentWins = jsonData.ParseInt("tournamentWins");
    }

    /// <summary>
    /// Each win adds one to totalWins and to tournamentWins, adds the match's rounds to
    /// totalRounds, and adds one to totalWinsKO when knokout is set. Example: a 4-round KO win adds
    /// 1, 1, 4 and 1.
    /// </summary>
    public void MatchWon(int numRounds, bool knokout)
    {
        this.totalWins++;
        this.totalRounds += numRounds;
        if (knokout)
        {
            this.totalWinsKO++;
        }
        this.tournamentWins++;
    }

    /// <summary>
    /// A loss also adds its rounds to totalRounds but leaves tournamentWins unchanged.
    /// </summary>
    public void MatchLost(int numRounds, bool knokout)
    {
        this.totalLosses++;
        this.totalRounds += numRounds;
        if (knokout)
        {
            this.totalLossesKO++;
        }
    }

    /// <summary>
    /// bucks go into totalGems. Negative amounts lower the totals, since nothing is checked.
    /// </summary>
    public void UpdateEarnings(int coins, int bucks)
    {
        this.totalCoins += coins;
        this.totalGems += bucks;
    }
}
