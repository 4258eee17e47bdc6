/*
 * Loops attention animations on two buttons while enabled: after an initial delay it plays the
 * upgrade button (only if active), waits interButtonPeriod, plays the shop button, then waits
 * animPeriod and repeats. With the defaults that is 1 s, upgrade, 1 s, shop, 5 s, and so on.
 */
using UnityEngine;
using System.Collections;

public class EquipButtonsAnim : MonoBehaviour 
{

    public GameObject shopBtn;
    public GameObject upgradeBtn;

    bool startAnim;

    public float firstTimeDelay = 1f;
    public float animPeriod = 5f;
    public float interButtonPeriod = 1f;


    void OnEnable()
    {
        // Started by name so OnDisable can stop it by the same name.
        StartCoroutine("AnimationRoutine");
    }

    void OnDisable()
    {
        // Stops any animation in progress so buttons are not left mid-animation after disabling.
        shopBtn.GetComponent<Animation>().Stop();
        upgradeBtn.GetComponent<Animation>().Stop();
        StopCoroutine("AnimationRoutine");
    }

    IEnumerator AnimationRoutine()
    {
        yield return new WaitForSeconds(firstTimeDelay);

        while (true)
        {
            if (upgradeBtn.activeSelf)
            {
                upgradeBtn.GetComponent<Animation>().Play();
                // Polls each frame until the clip ends before moving on.
                while (upgradeBtn.GetComponent<Animation>().isPlaying)
                    yield return null;
                upgradeBtn.GetComponent<Animation>().Stop();

                yield return new WaitForSeconds(interButtonPeriod);
            }

            shopBtn.GetComponent<Animation>().Play();
            while (shopBtn.GetComponent<Animation>().isPlaying)
                yield return null;
            shopBtn.GetComponent<Animation>().Stop();

            yield return new WaitForSeconds(animPeriod);
        }
    }
}
