public class ActivateOnCharacterSelected : ButtonActiveCondtion
{
    public bool lockedInTutorial = true;

    protected override bool Condition()
    {
        // During the tutorial this stays off unless lockedInTutorial is cleared.
        if (lockedInTutorial && !Singleton<PlayerData>.Instance.Tutorial.Completed)
            return false;
        return !(CharacterManager.CurrentCharacter() == null);
    }
}
