/*
 * Turns keyboard input into boxer commands each frame, but only while the BoxerController reports
 * an idle or moving animation state. Arrow keys become a movement direction passed to Move. The
 * first letter key in the action table pressed this frame fills one reused PunchEvent with that
 * punch type and fixed values. That event is then handed to this boxer as an attack and to the
 * opponent's BoxerController as a defense.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoxerHumanInput : MonoBehaviour {

    /// <summary>
    /// Reset to zero at the start of every Update, so each axis is -1, 0 or +1 and no direction
    /// carries over between frames.
    /// </summary>
    int movX, movY;

    /// <summary>
    /// Scanned in array order, so when several punch keys go down on the same frame the earliest
    /// entry wins.
    /// </summary>
    private KeyValuePair<KeyCode, string>[] actionMap;
    /// <summary>
    /// Allocated once in Start; every punch overwrites the same fields before dispatching it.
    /// </summary>
    private PunchEvent ev;

    private BoxerController ctrl;

    /// <summary>
    /// Copied into the dodge flag of every punch event, so this one inspector value decides the
    /// dodge outcome for all human punches.
    /// </summary>
    public bool dodge;

	// Use this for initialization
	void Start () {
        InitActionMap();
        ev = new PunchEvent();
        // Update dereferences ctrl without a check, so a BoxerController must sit on the same
        // GameObject.
        ctrl = GetComponent<BoxerController>();
	}

    void InitActionMap()
    {
        actionMap = new KeyValuePair<KeyCode, string>[] { 
                                new KeyValuePair<KeyCode, string>(KeyCode.A, "jab"),
                                new KeyValuePair<KeyCode, string>(KeyCode.S, "lead_hook"),
                                new KeyValuePair<KeyCode, string>(KeyCode.D, "back_hook"),
                                new KeyValuePair<KeyCode, string>(KeyCode.F, "cross"),
                                new KeyValuePair<KeyCode, string>(KeyCode.G, "lead_uppercut"),
                                new KeyValuePair<KeyCode, string>(KeyCode.H, "back_uppercut"),
                                new KeyValuePair<KeyCode, string>(KeyCode.Z, "lead_hook_body"),
                                new KeyValuePair<KeyCode, string>(KeyCode.X, "back_hook_body"),
                                new KeyValuePair<KeyCode, string>(KeyCode.C, "cross_body"),
                                new KeyValuePair<KeyCode, string>(KeyCode.V, "lead_uppercut_body"),
                                new KeyValuePair<KeyCode, string>(KeyCode.B, "back_uppercut_body"),
            };
    }
	
	// Update is called once per frame
	void Update () {
        movX = movY = 0;

        // In any other animation state Move is not called at all, not even with zero, and punch
        // keys are ignored.
        if(ctrl.AnimState == BoxerController.BoxerAnimState.ANIM_STATE_IDLE || ctrl.AnimState == BoxerController.BoxerAnimState.ANIM_STATE_MOVING)
        {

            // Left maps to +1 and right to -1; if both are held, left wins. Up likewise wins over
            // down.
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                movX = +1;
            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                movX = -1;
            }

            if (Input.GetKey(KeyCode.UpArrow))
            {
                movY = +1;
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                movY = -1;
            }

            ctrl.Move(movX, movY);

            // GetKeyDown fires only on the frame a key goes down, so holding a key throws one
            // punch; break stops after the first match.
            foreach(KeyValuePair<KeyCode, string> k in actionMap)
            {
                if (Input.GetKeyDown(k.Key))
                {
                    ev.attack.type = k.Value;
                    // Start time 0.2, damage 30 and the argument 9 are fixed for every human
                    // punch, whatever its type.
                    ev.startAttackTime = 0.2f;
                    ev.defense.dodge.dodged = dodge;
                    ev.defense.damage = 30;

                    ctrl.SetAttackBehavior(ev, 9);
                    ctrl.boxerOpponent.GetComponent<BoxerController>().SetDefenseBehavior(ev, 9);

                    break;
                }
            }

            
        }
	}
}
