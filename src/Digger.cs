/*
 * Drives the drill through one dig. startDigging places it above one of three columns and refills
 * its oil. Update sinks it with the camera following until the oil runs out, then raises it at
 * twice the speed. Once it is back at y 1.5, a DOTween move centers it and hands the end of the
 * round to GameManager. Blocks touched by its trigger are passed to GameManager after a short
 * delay. isFinishedDigging and isGoingBack together select the phase: sinking, rising or idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Digger : MonoBehaviour {

	public GameObject arrows;
	
	/// <summary>
	/// Units per second of descent; rising uses twice this.
	/// </summary>
	private float digSpeed = 2f;
    private bool isFinishedDigging = true;

	private int numberOfBoxDigged;
	private int currentDiggingIndex;
	private bool isGoingBack;
	public Transform pipe;
	public ParticleSystem crashPasrticle;
	public Transform particlePlayPos;

	/// <summary>
	/// Fraction of oil left, from 1 down to zero or slightly below. It also drives the progress
	/// bar.
	/// </summary>
	private float remainingOilPercentage = 1;
    private float decreaseOilPercentage = 0.001f;
	void Start () {
		
	}
	
	void Update () {
		// Oil drops by decreaseOilPercentage every 1/60 s; like the descent speed, it is scaled by
		// deltaTime.
		if (isFinishedDigging==false && remainingOilPercentage>=0) {
			remainingOilPercentage -= decreaseOilPercentage * 60 * Time.deltaTime;
			GameManager.instance.setProgressBarPercentage (remainingOilPercentage);
			
			if (remainingOilPercentage <= 0) {
				isFinishedDigging = true;
				isGoingBack = true;
				CanetisAmet.exemple.stopMachineSound();
			}
			transform.position -= new Vector3 (0, Time.deltaTime * digSpeed, 0);
			// The camera stays half a unit above the drill and centered on x 0, whichever column
			// is dug.
			Camera.main.transform.position = new Vector3 (0, transform.position.y + 0.5f, -10);

			// Spins the pipe 1200 degrees per second around its local y axis.
			pipe.transform.localEulerAngles += new Vector3 (0, 1200f * Time.deltaTime, 0);
		}else if(isGoingBack) {
			transform.position += new Vector3 (0, Time.deltaTime * digSpeed*2, 0);
			Camera.main.transform.position = new Vector3 (0, transform.position.y + 0.5f, -10);

			// 1.5 is the starting height that startDigging sets.
			if (transform.position.y >= 1.5f) {
				isGoingBack = false;
				goToCenterAndFinishTour ();

			}
		}
	}

	void goToCenterAndFinishTour(){
        // Slides to x 0 over one second. The callback then snaps position and camera to their
        // exact rest values before GameManager shows the prize and the arrows return.
        transform.DOMoveX(0, 1).OnComplete(() => 
        {
            transform.position = new Vector3(0, 1.5f, 0);
		    Camera.main.transform.position = new Vector3(0, transform.position.y + 0.5f, -10);

            GameManager.instance.tourFinished();
            arrows.SetActive(true);
        });

	}

	/// <summary>
	/// posType picks the column: -1 is left, 0 is center and 1 is right, matching the x values of
	/// the grid GameManager builds. Any other value leaves the drill at x 0.
	/// </summary>
	public void startDigging(int posType){
		CanetisAmet.exemple.playMachineSound ();
		transform.position = new Vector3 (0, 1.5f, 0);
		remainingOilPercentage = 1;
        // With both levels at 1, maxLevel is 1 and each 1/60 s drains 0.015, so the oil lasts about
        // 67/60 s. The 0.00001 floor keeps the drain above zero.
        float maxLevel = (UpgradeManager.instance.UPGRADE_1_LEVEL + UpgradeManager.instance.UPGRADE_2_LEVEL) / 2f;
        decreaseOilPercentage = 0.015f / maxLevel;
        decreaseOilPercentage = Mathf.Max(decreaseOilPercentage, 0.00001f);

        if (posType == -1)
        {
            transform.position = new Vector3(-1.6f, 1.5f, 0);
        }
        else if (posType== 0)
        {
            transform.position = new Vector3(0, 1.5f, 0);
        }
        else if (posType == 1)
        {
            transform.position = new Vector3(1.6f, 1.5f, 0);
        }


        // Clearing this flag last lets the next Update begin the descent.
        isFinishedDigging = false;
		arrows.SetActive (false);
	}

    void OnTriggerEnter(Collider other)
    {
		crashPasrticle.transform.position = particlePlayPos.position;
		crashPasrticle.Play ();
        // The collider sits on a child of the block, so its parent is what gets deactivated after
        // DestroyBlock's 0.1 s wait.
        StartCoroutine(DestroyBlock(other.transform.parent.gameObject));
        CanetisAmet.exemple.playCrushSound();
    }

	/// <summary>
	/// Sets the same return flags as Update if the oil is gone by the time the wait ends.
	/// </summary>
	IEnumerator DestroyBlock(GameObject go){
		yield return new WaitForSeconds (0.1f);
		GameManager.instance.boxDestroyed (go);
		numberOfBoxDigged++;
		if (remainingOilPercentage<=0) {
			isFinishedDigging = true;
			isGoingBack = true;
		}
	}
}
