/*
 * Runs the pre-fight intro. PlayIntro starts the fly-around camera path, puts the intro camera and
 * intro flashing in place, and sends both boxers to their ring entry points. Each path-finished
 * event moves currentAnimator along the nextAnimation chain and starts a boxer's warmup when it
 * reaches a ClosePlayer or CloseOpponent path. At the chain's end, or when Stop skips ahead, the
 * state becomes COMPLETED, flashing returns to normal and the game manager gets OnIntroCompleted.
 */
using UnityEngine;

public class BoxingIntro : MonoBehaviour {
    public enum IntroState
    {
        FLY_AROUND,
        CLOSEUP_PLAYER,
        CLOSEUP_OPPONENT,
        COMPLETED
    }

    public CameraPathBezierAnimator pathAnimatorIntro;
    public CameraPathBezierAnimator pathAnimatorClosePlayer;
    public CameraPathBezierAnimator pathAnimatorCloseOpponent;

    public GameObject scene;
    public GameObject gameManager;

    public GameObject playerBoxer;
    public GameObject opponentBoxer;

    public Transform playerRingEntryPoint;
    public Transform opponentRingEntryPoint;

    public Transform playerCorner;
    public Transform opponentCorner;

    public CameraManager cameraManager;

    IntroState currentState;
    /// <summary>
    /// The path in the chain currently playing, used to find the next one when a finish event
    /// arrives.
    /// </summary>
    CameraPathBezierAnimator currentAnimator;

    void Start()
    {
        // The event is static, so it is removed again in OnDestroy to stop it calling into a
        // destroyed object.
        CameraPathEvent.animatonFinished += OnAnimationCompleted;
    }

    void OnDestroy()
    {
        CameraPathEvent.animatonFinished -= OnAnimationCompleted;
    }

    void OnAnimationCompleted()
    {
        // Only FLY_AROUND is handled, so finish events arriving once the state is COMPLETED are
        // ignored.
        switch(currentState)
        {
            case IntroState.FLY_AROUND:

                if (currentAnimator.nextAnimation != null)
                {
                    // This only moves the cursor forward; it does not start the next path.
                    currentAnimator = currentAnimator.nextAnimation;
                    // The path is matched by GameObject name; any other name advances without a
                    // warmup.
                    switch (currentAnimator.name)
                    {
                        case "ClosePlayer":
                            playerBoxer.GetComponent<BoxerGameController>().Warmup(playerCorner);
                            break;
                        case "CloseOpponent":
                            opponentBoxer.GetComponent<BoxerGameController>().Warmup(opponentCorner);
                            break;
                    }
                }
                else
                {
                    currentState = IntroState.COMPLETED;
                    scene.GetComponent<SceneFlash>().SetNormalFrequency();
                    gameManager.SendMessage("OnIntroCompleted");
                }

                break;
        }
    }

    public void PlayIntro()
    {
        currentState = IntroState.FLY_AROUND;
        pathAnimatorClosePlayer.Stop();
        pathAnimatorCloseOpponent.Stop();

        pathAnimatorIntro.Play();
        currentAnimator = pathAnimatorIntro;

        cameraManager.ActivateCamera("CameraIntro");
        // The field of view is set after ActivateCamera so that it applies to the intro camera.
        cameraManager.GetCamera().fieldOfView = 20f;

        scene.GetComponent<SceneFlash>().SetIntroFrequency();
        scene.GetComponent<SceneFlash>().Play();

        playerBoxer.GetComponent<BoxerGameController>().RingEntrance(playerRingEntryPoint);
        opponentBoxer.GetComponent<BoxerGameController>().RingEntrance(opponentRingEntryPoint);
    }

    public void Stop()
    {
        pathAnimatorIntro.Stop();
        // Walks the whole chain from the intro path, so intro → A → B stops both A and B.
        for (CameraPathBezierAnimator animator = pathAnimatorIntro.nextAnimation; animator != null; animator=animator.nextAnimation)
        {
            animator.Stop();
        }
        pathAnimatorClosePlayer.Stop();
        pathAnimatorCloseOpponent.Stop();

        // The state is set before notifying so that the finished-event handler ignores any later
        // events.
        currentState = IntroState.COMPLETED;
        scene.GetComponent<SceneFlash>().SetNormalFrequency();
        // Both warmups are started here because skipping means the close-up paths that trigger
        // them are never reached.
        playerBoxer.GetComponent<BoxerGameController>().Warmup(playerCorner);
        opponentBoxer.GetComponent<BoxerGameController>().Warmup(opponentCorner);
        gameManager.SendMessage("OnIntroCompleted");
    }
}
