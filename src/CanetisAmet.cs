/*
 * Plays the game's two sound effects and keeps a sound on/off setting in PlayerPrefs, shown by two
 * toggle objects. Awake publishes the instance through the static exemple so other scripts can
 * call it, and Start syncs the toggles to the stored flag. The machine sound repeats through a
 * coroutine on source1 until stopped. The crush sound plays once on source2. Both are skipped when
 * sound is off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CanetisAmet : MonoBehaviour {
    public AudioSource source1, source2;
    public GameObject soundOnGo, soundOffGo;
    public AudioClip crushSound, machineSound;
    public static CanetisAmet exemple;

    /// <summary>
    /// Stored as an int with 1 as the default, so sound starts on. Any stored value other than 0
    /// reads as on. Setting it also swaps which toggle object is visible.
    /// </summary>
    private bool SOUND_ON { 
		get {
			return PlayerPrefs.GetInt ("SOUND_ON", 1) == 0 ? false : true;
		} 
		set {
			if (value) {
				PlayerPrefs.SetInt ("SOUND_ON", 1);
				soundOnGo.SetActive(true);
                soundOffGo.SetActive(false);
			} else {
				PlayerPrefs.SetInt ("SOUND_ON", 0);
                soundOnGo.SetActive(false);
                soundOffGo.SetActive(true);
			}
		} 
	}

    private void Awake()
    {
        exemple = this;
    }
    void Start()
    {
		if (SOUND_ON) {
            soundOnGo.SetActive(true);
            soundOffGo.SetActive(false);
		} else {
            soundOnGo.SetActive(false);
            soundOffGo.SetActive(true);
		}
    }

    public void playMachineSound()
    {
        if (!SOUND_ON)
        {
            return;
        }
        // Stopping first keeps a repeated call from running two overlapping loops.
        StopCoroutine("LoopMachineSoundCoroutine");
        StartCoroutine("LoopMachineSoundCoroutine");
    }
    public void stopMachineSound()
    {
        StopCoroutine("LoopMachineSoundCoroutine");
        // Pausing source1 halts the clip already playing, while stopping the coroutine only
        // prevents the next repeat.
        source1.Pause();
    }
    public void playCrushSound()
    {
        if (!SOUND_ON)
        {
            return;
        }
        source2.PlayOneShot(crushSound, 0.08f);
    }

    public void soundOnOff()
    {
        SOUND_ON = !SOUND_ON;
    }

    IEnumerator LoopMachineSoundCoroutine()
    {
        while (true)
        {
            source1.PlayOneShot(machineSound, 0.05f);
            // The clip is replayed every second at 0.05 volume, whatever its length.
            yield return new WaitForSeconds(1);
        }
    }

   
   
}
