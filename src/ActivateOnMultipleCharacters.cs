public class ActivateOnMultipleCharacters : ButtonActiveCondtion
{
    protected override bool Condition()
    {
        // Off until the tutorial is done, whatever the character count.
        if (Singleton<PlayerData>.Instance.Tutorial.Completed)
            return Singleton<CharacterManager>.Instance.Characters.Count > 0;
        return false;
    }
}
