/*
 * Moves a character along an iTween path at a speed set by a coroutine that Start picks from this
 * object's name. The player coroutine turns the taps counted in each 0.75 s window into a speed
 * cap. The opponent coroutine eases toward a fixed pace every 0.5 s. Both scale their cap by
 * deltaSpeed, which FixedUpdate sets to 1.5 inside two bend ranges of the path. Each physics step
 * advances pathPosition by speed, samples the path point, turns the character toward a point just
 * ahead, drops it to the floor found by a downward raycast, and applies jump and gravity. All
 * movement stops once pathPercent passes 0.998.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControllerPlayerPath : MonoBehaviour {
    public enum Direction {Forward, Reverse}
    public Transform[] controlPath;
    public Transform character;
    /// <summary>
    /// Distance along the path in path fractions, added up without bound; its fractional part
    /// becomes pathPercent.
    /// </summary>
    float pathPosition;
    float rayLength = 5f;
    float lookAheadAmount = 0.01f;
    float gravity = .5f;
    float jumpForce = 0.24f;
    RaycastHit hit;
    Direction characterDirection;
    Vector3 floorPosition;
    /// <summary>
    /// Path fractions covered per second; at 0.017 the whole path takes about 59 s.
    /// </summary>
    [HideInInspector]
    public float speed;
    /// <summary>
    /// Downward speed, subtracted from the height each physics step; gravity raises it and a jump
    /// makes it negative.
    /// </summary>
    float ySpeed;
    /// <summary>
    /// 0 while standing on the floor and 1 from a jump until landing; doJump acts only at 0.
    /// </summary>
    uint jumpState = 0;
    string charName = string.Empty;
    float pathPercent = 0f;
    PlayerControllerCampaign playerCtrl_script;
    OpponentController opctrl_script;
    int touchCounter;
    int touchCounterOld;
    float speedLimit;
    /// <summary>
    /// Pace used when the opponent's name matches none of the names checked in speedCalcOpponent.
    /// </summary>
    float oppSpeed = 0.1F;
    [HideInInspector]
    public float deltaSpeed;
    /// <summary>
    /// Bounds of the two pathPercent ranges where deltaSpeed is 1.5; Start overwrites them for
    /// names containing "opp" or "player".
    /// </summary>
    float initCurve1;
    float endCurve1 = 0.37f;
    float initCurve2 = 0.52f;
    float endCurve2 = 0.85f;

    private void OnDrawGizmos() {        
        iTween.DrawPath(controlPath, Color.magenta);    
    }
    
    void Start() {
        if(transform.name.ToLower().Contains("opp")) {
            initCurve1 = 0f;
            endCurve1 = 0.3f;
            initCurve2 = 0.52f;
            endCurve2 = 0.8f;
            StartCoroutine(speedCalcOpponent());
        }
        // A name containing both "opp" and "player" starts both coroutines and keeps these player
        // ranges.
        if(transform.name.ToLower().Contains("player")) {
            initCurve1 = 0f;
            endCurve1 = 0.26f;
            initCurve2 = 0.51f;
            endCurve2 = 0.77f;
            StartCoroutine(speedCalcPlayer());
        }
        if(character != null) {
            // Layer 2 is Unity's built-in Ignore Raycast layer, so the downward floor ray does not
            // hit the character's own children.
            foreach(Transform child in character) {
                child.gameObject.layer = 2;    
            }
            charName = character.transform.name.ToLower();
        }
        deltaSpeed = 1;
    }

    IEnumerator speedCalcPlayer() {
        while(true)
        {
            // Ends the loop once the lap is done; FixedUpdate stops moving the character at the
            // same point.
            if(pathPercent > 0.998f) yield break;
            // The controller is looked up on every pass until found, so a player that appears late
            // is still picked up; setPathController hands it this object.
            if(playerCtrl_script == null) {
                GameObject tagged = GameObject.FindGameObjectWithTag("Player");
                if(character == null && tagged != null) character = tagged.transform;
                if(character != null) {
                    playerCtrl_script = (PlayerControllerCampaign) character.GetComponent("PlayerControllerCampaign");
                    playerCtrl_script.setPathController(this);
                }
            }
            yield return new WaitForSeconds(.75f);
            if(playerCtrl_script != null) {
                touchCounter = playerCtrl_script._guiPlayer.touches;
            } 
            // With no taps in the window the cap is 0, so speed falls by 0.001 per window until it
            // reaches 0.
            if(touchCounter == 0) {
                speedLimit = 0f;
                desaceleration();
                touchCounterOld = 0;
            }
            else {
                // Taps are reset to zero after every window, so this is nonzero whenever any tap
                // arrived. With touchCounterOld set to the same count, an equal count in the next
                // window updates the speed only while it is off the cap.
                float touchDelta = touchCounter - touchCounterOld;
                if(touchDelta != 0 || speed != speedLimit) {
                    // Sets the cap from the tap count per 0.75 s, and one tap counts as none. For
                    // example, 5 taps give 0.014, and 0.014 × 1.5 = 0.021 in a bend.
                    switch(touchCounter) {
                        case 1:
                            speedLimit = 0f;
                            break;
                        case 2: case 3: case 4:
                            speedLimit = 0.012f;
                            break;
                        case 5: case 6:
                            speedLimit = 0.014f;
                            break;
                        case 7: case 8:
                            speedLimit = 0.016f;
                            break;
                        case 9:  case 10: case 11: case 12: case 13: case 14:
                            speedLimit = 0.017f;
                            break;
                        default:
                            speedLimit = 0.017f;
                            break;
                    }
                    speedLimit *= deltaSpeed;
                    // Above the cap, speed falls by 0.001; otherwise it rises by 0.01, which can
                    // pass the cap. From 0 with a cap of 0.012, speed goes to 0.01, then 0.02,
                    // then steps down 0.001 per window while the cap holds.
                    if(speedLimit < speed) {
                        if(speed > 0f) {
                            desaceleration();
                        }
                    }
                    else 
                        aceleration(0.01f);
                    touchCounterOld = touchCounter;
                }
            }
            // Both the local count and the GUI counter are zeroed, so the next window counts only
            // new taps.
            touchCounter = 0;
            if(playerCtrl_script != null) {
                playerCtrl_script._guiPlayer.touches = 0;
            }
        }
    }
    /// <summary>
    /// Adds the whole step while speed is below speedLimit, so a single call can overshoot the cap.
    /// </summary>
    void aceleration(float deltaAccell) {
        if(speed < speedLimit) {
            speed += deltaAccell;
        }
    }
    /// <summary>
    /// Removes a fixed 0.001 while speed is above speedLimit, and can end a little below the cap.
    /// </summary>
    void desaceleration() {
        if(speed > speedLimit) {
            speed -= 0.001f;
        }
    }
    /// <summary>
    /// Runs every 0.5 s. It eases the opponent toward a fixed pace chosen from its name (an online
    /// rival's from its record), scaled up in bends.
    /// </summary>
    IEnumerator speedCalcOpponent() {
        while(true) {
            if(pathPercent > 0.998f) yield break;
            if(opctrl_script == null) {
                GameObject tagged = GameObject.FindGameObjectWithTag("Opponent");
                if(character == null && tagged != null) character = tagged.transform;
                if(character != null) {
                    opctrl_script = (OpponentController) character.GetComponent("OpponentController");
                    opctrl_script.setPathController(this);
                    // The names are checked in order, so a later match overrides an earlier one,
                    // and multiplayer mode overrides them all.
                    if(character.transform.name.ToLower().Contains("thumby")) oppSpeed = 0.013f;
                    if(character.transform.name.ToLower().Contains("pinky")) oppSpeed = 0.0169f;
                    if(character.transform.name.ToLower().Contains("yubi")) oppSpeed = 0.015f;
                    if(character.transform.name.ToLower().Contains("toe")) oppSpeed = 0.016f;
                    // An online rival keeps to its record: from rest, and 1.5 times as fast in the
                    // bends, a pace p takes it round in about 0.88 / p seconds.
                    if(Ixrario.PlayerPrefs.GetBoolACT("isMultiplayerMode")) oppSpeed = 0.88f / PlayerPrefs.GetFloat("recordTimeOpp");
                }
            }
            yield return new WaitForSeconds(0.5f);
            // While the game state is "init", speed is left unchanged.
            if(PlayerPrefs.GetString("gameState") == "init") continue;
            speedLimit = oppSpeed * deltaSpeed;
            if(speedLimit < speed) {
                desaceleration();
            }    
            else
                aceleration(0.001f);
        }
    }
    /// <summary>
    /// Position advances first, then the path point and floor are sampled, then the character is
    /// placed. The deltaSpeed set at the end feeds the coroutines' next cap.
    /// </summary>
    void FixedUpdate() {
        if(PlayerPrefs.GetString("gameState") == "init") return;
        if(character == null) return;
        if(pathPercent > 0.998f) return;
        DetectKeys();
        FindFloorAndRotation();
        MoveCharacter();
        // Deceleration's fixed 0.001 step can leave speed just below zero, so it is clamped here.
        if(speed < 0) speed = 0;
         if((pathPercent > initCurve1 && pathPercent < endCurve1) ||
            (pathPercent > initCurve2 && pathPercent < endCurve2)) {
            deltaSpeed = 1.5f;
        }
        else
            deltaSpeed = 1f;
    }
    void DetectKeys() {
        pathPosition += Time.deltaTime * speed;
    }
    void FindFloorAndRotation() {
        // Fraction of the path in [0, 1); for example, a pathPosition of 1.25 gives 0.25.
        pathPercent = pathPosition % 1f;
        Vector3 characterFuturePosition = iTween.PointOnPath(controlPath, pathPercent);
        // Turning is skipped within 0.01 of either end, where the look-ahead point would leave the
        // path, so the character keeps its last facing there.
        if (pathPercent - lookAheadAmount >= 0f & pathPercent + lookAheadAmount <= 1f) {
            Vector3 lookTarget;
            if(characterDirection == Direction.Forward)
                lookTarget = iTween.PointOnPath(controlPath, pathPercent + lookAheadAmount);
            else
                lookTarget = iTween.PointOnPath(controlPath, pathPercent - lookAheadAmount);
            character.LookAt(lookTarget);
            float characterYAngle = character.eulerAngles.y;
            // Only the yaw is kept, so the character stays upright on slopes.
            character.eulerAngles = new Vector3(0,characterYAngle,0);
        }
        // The ray starts at the path point and reaches 5 units down. On a miss, floorPosition
        // keeps its last hit, so the path must run within 5 units above the ground.
        if (Physics.Raycast(characterFuturePosition, -Vector3.up, out hit, rayLength)) {
            floorPosition = hit.point;
        }
    }

    void MoveCharacter() {
        // Horizontal position always follows the floor point, and only the height is integrated.
        // Landing clears vertical speed and jump state and snaps the character to the floor.
        ySpeed += gravity * Time.deltaTime;
        character.position = new Vector3(floorPosition.x, character.position.y - ySpeed, floorPosition.z);
        if (character.position.y < floorPosition.y) {
            ySpeed = 0f;
            jumpState = 0;
            character.position = new Vector3(floorPosition.x, floorPosition.y, floorPosition.z);
        }
    }

    /// <summary>
    /// Subtracting makes ySpeed negative, so the character rises until gravity turns it positive
    /// again. A force of 0 uses jumpForce, and 0.24 is reversed by gravity of 0.5 per second after
    /// 0.48 s.
    /// </summary>
    public void doJump(float force) {
        if (jumpState == 0) {
            if(force == 0)
                ySpeed -= jumpForce;
            else
                ySpeed -= force;
            jumpState = 1;
        }
    }
}
