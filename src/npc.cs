/*
 * Moves a character back and forth along x inside a fixed band, using a random state machine
 * driven by frame counts. Every 200 frames Update picks turn, stop or walk. Leaving the band
 * clamps the position and forces a stop, and a new random pick follows after 100 more frames. talk
 * sets the talk state, places the speech panel beside the character and fills its text. The
 * state's setup is then applied on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class npc : MonoBehaviour {
    public GameObject m_npcTalkPanel;
    enum NPC_STATUS {
        TURN = 1,
        STOP = 2,
        WALK = 3,
        TALK = 4,
    }

    private int numUpdate;
    private int status;

    private bool bStatusChange;
    /// <summary>
    /// Starts moving right at 40 units per second until the first state change.
    /// </summary>
    private Vector3 selfVelocity = new Vector3(40f, 0, 0);
    public void talk(string txt) {

        bStatusChange = true;
        numUpdate = 0;
        status = (int)NPC_STATUS.TALK;       
        m_npcTalkPanel.transform.localPosition = transform.localPosition + new Vector3(80f, 20f, 0);
        m_npcTalkPanel.SetActive(true);
        m_npcTalkPanel.transform.Find("Text").GetComponent<Text>().text = txt;
    }

    // Use this for initialization
    void Start () {

	}
	
	// Update is called once per frame
	void Update () {
        numUpdate++;
        if(numUpdate == 200) {
            // The integer upper bound is exclusive, so only 1 to 3 are picked and talking never
            // starts at random.
            status = UnityEngine.Random.Range(1, 4);
            bStatusChange = true;
            numUpdate = 0;
        }

        // The band runs from -320 to -130, and a stray position is put back one unit inside it.
        if(transform.localPosition.x > -130 || transform.localPosition.x < -320) {
            if(transform.localPosition.x > -130) {
                transform.localPosition = new Vector3(-131, transform.localPosition.y, transform.localPosition.z);
            } else if(transform.localPosition.x < -320) {
                transform.localPosition = new Vector3(-319, transform.localPosition.y, transform.localPosition.z);
            }
            status = (int)NPC_STATUS.STOP;
            bStatusChange = true;
            // Starting the counter at 100 halves the wait before the next random state.
            numUpdate = 100;
        }


        if(bStatusChange) {
            
            if(status == (int)NPC_STATUS.TURN) {
                m_npcTalkPanel.SetActive(false);
                transform.Rotate(0f, 180f, 0f);
                // Reversing a zero velocity keeps it at zero, so a turn from standstill does not
                // start movement.
                selfVelocity *= -1;
            } else if(status == (int)NPC_STATUS.STOP) {               
                selfVelocity = new Vector3(0f, 0, 0);
            } else if(status == (int)NPC_STATUS.WALK) {
                m_npcTalkPanel.SetActive(false);
                // The quaternion y component is 0 when unrotated and about ±1 after a half turn
                // about y, so the int cast tells the two facings apart.
                if((int)transform.localRotation.y == 0) {
                    selfVelocity = new Vector3(40f, 0, 0);
                } else {
                    selfVelocity = new Vector3(-40f, 0, 0); 
                }
            } else if(status == (int)NPC_STATUS.TALK) {
                // Faces the default direction before talking.
                if(Mathf.Approximately(180f, transform.localRotation.eulerAngles.y)) {
                    transform.Rotate(0f, 180f, 0f);
                }               
                selfVelocity = new Vector3(0f, 0, 0);
                m_npcTalkPanel.SetActive(true);
            }
        }
        // Cleared every frame so each state's setup runs once per change.
        bStatusChange = false;
        float deltaX = selfVelocity.x * Time.deltaTime;
        // Moving steps are at least one unit; at 60 fps 40 / 60 ≈ 0.67 becomes 1, so the real
        // speed then follows the frame rate.
        if(!Mathf.Approximately(0f, selfVelocity.x) && Mathf.Abs(deltaX) < 1f){
            if(deltaX < 0) {
                deltaX = -1f;
            } else {
                deltaX = 1f;
            }
        }
        
        transform.localPosition += new Vector3(deltaX, 0f, 0f);

    }
}
