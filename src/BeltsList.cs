/*
 * Shows a character's belts as up to three icon slots, the first three children of this object,
 * where slot i holds the i-th belt in the career list. RefreshData redraws every slot from
 * scratch, while OnNewBelt reveals only the newest slot with a tween, a sound and a particle
 * burst.
 */
using UnityEngine;

public class BeltsList : MonoBehaviour {

	public AudioClip newBeltClip;	

    public void RefreshData(Character character )
    {
		if(character != null)
		{
			BeltList beltList = character.career.belts;
	        for (int i = 0; i < beltList.Count; i++)
	        {
	            // Ids the database cannot resolve are skipped, which leaves that slot as it was
	            // before.
	            ChallengeBelt belt =  Singleton<GameDatabase>.Instance.GetBeltById(beltList.Get(i));
	            
	            if(belt == null)
                {
	                continue;
                }
	            

	            Transform icon = transform.GetChild(i);
	            icon.gameObject.SetActive(true);
	            UITools.ChangeSprite(icon, belt.icon, forceChange: true);
	        }

	        // Slots after the last belt are hidden, and with no character all three are hidden.
	        for (int i = beltList.Count; i < 3; i++)
	        {
	            transform.GetChild(i).gameObject.SetActive(false);
	        }
		}
		else
		{
			for (int i = 0; i < 3; i++)
	        {
	            transform.GetChild(i).gameObject.SetActive(false);
	        }
		}
    }

    public void OnNewBelt(Character character)
    {
        // The new belt must already be appended, so its slot is Count - 1: with two belts it is
        // slot 1.
        int index = character.career.belts.Count - 1;
        Transform icon = transform.GetChild(index);

        //activate its gameObject
        icon.gameObject.SetActive(true);

        ChallengeBelt belt = character.career.belts.LastAchieved();
        UITools.ChangeSprite(icon, belt.icon, forceChange: true);

        icon.GetComponent<UITweener>().Reset();
        icon.GetComponent<UITweener>().Play(true);

        NGUITools.PlaySound(newBeltClip);

        ParticleSystem particles = GetComponentInChildren<ParticleSystem>();
        if (particles)
        {
            // The particles are placed 45 units left of the icon and 30 units above it.
            Vector3 pos = icon.localPosition;
            pos.x -= 45;
            pos.y += 30;
            particles.transform.localPosition = pos;

            particles.Play();
        }
    }
}
