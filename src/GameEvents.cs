/*
 * Keeps pending game events as bit flags: gym flags in one enum value, and per-character flags in
 * an int keyed by character id, which callers set, test and consume one at a time.
 */
using System.Collections.Generic;

public class GameEvents
{
    public enum GymEvent
    {
        /// <summary>
        /// NONE takes bit 0, so IsGymEventSet(NONE) is true after construction and after Clear.
        /// </summary>
        NONE = 1 << 0,
        MARKET_UNLOCKED = 1 << 1,
        BETTING_UNLOCKED = 1 << 2,
        GYMPOWER_CHANGED = 1 << 3
    }

    public enum BoxerEvent
    {
        TOO_MANY_LOSES,
        CAN_PROGRESS_CAREER,
        SLOTS_INCREASED,
        LEVEL_UP,
        BELT_EARNED,
        NEW_CHALLENGES,
        INJURED
    }

    private Dictionary<string, int> characterEvents;
    private GymEvent gymEvents;
    
    public GameEvents()
    {
        characterEvents = new Dictionary<string, int>(5);
        gymEvents = GymEvent.NONE; 
    }

    public void SetGymEvent(GymEvent ev) { gymEvents |= ev; }
    public void ResetGymEvent(GymEvent ev) { gymEvents &= ~ev; }
    public bool IsGymEventSet(GymEvent ev) { return (gymEvents & ev) == ev; }
    
    public void AddCharacterEvent(BoxerEvent evType, Character character)
    {
        int evs;
        
        if (!characterEvents.TryGetValue(character.id, out evs))
            characterEvents[character.id] = 0;

        // When the id is new, TryGetValue leaves evs at 0; each BoxerEvent picks one bit, e.g.
        // INJURED (6) sets 1 << 6 = 64.
        evs |= (1 << ((int)evType & 31));
        characterEvents[character.id] = evs;
    }

    public void ConsumeEvent(BoxerEvent evType, Character character)
    {
        int ev;

        // Consuming for a character with no entry does nothing.
        if (characterEvents.TryGetValue(character.id, out ev))
        {
            ev &= ~(1 << ((int)evType & 31));
            characterEvents[character.id] = ev;
        }
    }

    public bool GetEventForCharacter(BoxerEvent evType, Character character)
    {
        int ev;
        
        // A character never given an event reports false.
        if (characterEvents.TryGetValue(character.id, out ev))
            return ((ev & (1 << (int)evType)) != 0);

        return false;
    }

    public void Clear()
    {
        gymEvents = GymEvent.NONE;
        characterEvents.Clear();
    }

    public static bool ShouldHintBuyItem(int totalLosses)
    {
        if (totalLosses < 10)
            return (totalLosses == 1 || totalLosses == 3 || totalLosses == 6);

        // Hints fall on losses 1, 3, 6, then every fourth loss from 10: 10, 14, 18.
        return (totalLosses - 10) % 4 == 0;
    }
}
