/*
 * Runs the round loop and its prizes. Start builds 300 blocks in three columns and rolls each
 * block's prize. digClicked hides the panels and starts the Digger, which reports each broken
 * block to boxDestroyed and the end of the dig to tourFinished. tourFinished restores the broken
 * blocks and opens a prize panel, which collected pays through UpgradeManager. The time the app
 * was last paused or quit is stored in PlayerPrefs and turned into an idle prize on the next
 * Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class GameManager : MonoBehaviour
{

    public GameObject upgradePanel;
    public GameObject clickerPanel;
    public Image progressBar;
    public GameObject boxPrefab;

    public static GameManager instance;
    private List<GameObject> boxList;
    private List<GameObject> inactiveList;

    public Digger digger;
    public Text maxLiterText;

    private void Awake()
    {
        instance = this;
    }
    void Start()
    {
        GameAnalytics.Initialize();
        boxList = new List<GameObject>();
        inactiveList = new List<GameObject>();
        // Block i sits in row i/3 and column i%3. x is -1.6, 0 or 1.6, and y = -1 - 1.6·row, so i
        // = 7 lands at (0, -4.2). 300 blocks make 100 rows.
        for (int i = 0; i < 300; i++)
        {
            GameObject gm = Instantiate(boxPrefab);
            float x = -1.6f;
            float y = -1 -1.6f * (i / 3);
            if (i % 3 == 1)
            {
                x = 0;
            }
            else if (i % 3 == 2)
            {
                x = 1.6f;
            }

            gm.transform.position = new Vector3(x, y, 0);
            gm.SetActive(true);
            gm.GetComponent<Cube>().showASecret();
            boxList.Add(gm);
        }

		// UpgradeManager.instance is set in its Awake, which runs before any Start, so it can be
		// read here.
		maxLiterText.text = "" + UpgradeManager.instance.getDisplayValue (1) + " lt";
        idleGive();
	}

    /// <summary>
    /// Tells collected whether the open panel came from idle time or from a finished dig.
    /// </summary>
    bool isShowindIdlePrize;
    public GameObject prizePanel;
    public Text prizeDescriptionText;
    public Text prizeAmountText;
    /// <summary>
    /// Amount on the open panel; collected pays it times the multiplier.
    /// </summary>
    double lastPrize;
    public Button doubleButton;
    void showIdlePrize(double amount)
    {
        isShowindIdlePrize = true;
        lastPrize = amount;
        prizeDescriptionText.text = "While you were away\nYou earned";
        prizeAmountText.text = "" + lastPrize.ToString("N0") + " $";
        doubleButton.interactable = Monitizer.zzzz.isIncentivizedAvailable();
        prizePanel.SetActive(true);
    }

    void showTourCompletePrize()
    {
        isShowindIdlePrize = false;
        // The average of the three upgrade prices divided by a random 1.5 to 4. With every level
        // at 1, each price is 100, so the prize falls between 25 and about 67.
        double amount = (UpgradeManager.instance.getUpgradeValue(1)
            + UpgradeManager.instance.getUpgradeValue(2)
            + UpgradeManager.instance.getUpgradeValue(3))
            / 3.0d / UnityEngine.Random.Range(1.5f, 4f);

        lastPrize = amount;
        prizeDescriptionText.text = "Nice Digging!\nYou earned";
        prizeAmountText.text = "" + lastPrize.ToString("N0") + " $";
        doubleButton.interactable = Monitizer.zzzz.isIncentivizedAvailable();
        prizePanel.SetActive(true);
    }

    public void collected(int multiplier)
    {
        UpgradeManager.instance.earnMoney(lastPrize * multiplier);
        prizePanel.SetActive(false);
        // Monitizer shows an interstitial only when its timer allows and one is loaded.
        Monitizer.zzzz.showAd();
        // After a dig, every block gets a fresh prize roll, including those just reactivated.
        if (isShowindIdlePrize==false)
        {
            foreach (GameObject go in boxList)
            {
                go.GetComponent<Cube>().showASecret();
            }
        }
    }

    public void doubledPrize()
    {
        collected(2);
    }

    public void digClicked(int posType)
    {
        progressBar.fillAmount = 1;
        upgradePanel.SetActive(false);
        clickerPanel.SetActive(false);
        digger.startDigging(posType);
    }

    public void tourFinished()
    {
        upgradePanel.SetActive(true);
        clickerPanel.SetActive(true);

        // Every block broken so far is made active again for the next dig.
        foreach (GameObject go in inactiveList)
        {
            go.SetActive(true);
        }
        progressBar.fillAmount = 1;

        showTourCompletePrize();
        
    }

    public void boxDestroyed(GameObject box)
    {
        box.SetActive(false);
        inactiveList.Add(box);
    }

    public void setProgressBarPercentage(float amount)
    {
        progressBar.fillAmount = amount;
    }

    /// <summary>
    /// Saved as the DateTime's default string. If the text cannot be parsed, the getter returns
    /// MinValue, which idleGive treats as never saved.
    /// </summary>
    public DateTime PUKO_LAST_VUNE
    {
        get
        {
            DateTime ldt = DateTime.MinValue;
            return DateTime.TryParse(PlayerPrefs.GetString("PUKO_LAST_VUNE", DateTime.MinValue.ToString()), out ldt) ? ldt : DateTime.MinValue;
        }

        set
        {
            PlayerPrefs.SetString("PUKO_LAST_VUNE", value.ToString());
        }
    }

    void idleGive()
    {
        if (PUKO_LAST_VUNE == DateTime.MinValue)
        {
            return;
        }

        var zaman = DateTime.Now;
        double totalseconds = (zaman - PUKO_LAST_VUNE).TotalSeconds;

        // Absences under 5 seconds pay nothing, and longer ones are capped at one day. At the
        // lowest rate of 0.0088194 per second, an hour away gives about 31.75, under the 100
        // needed to open a panel.
        if (totalseconds < 5)
        {
            return;
        }

        if (totalseconds >= 86400)
        {
            totalseconds = 86400d;
        }

        lastPrize = totalseconds * UpgradeManager.instance.getIdleWinningForOneSecond();
        Debug.Log("lastPrize : " + lastPrize);
        if (lastPrize>100)
        {
            showIdlePrize(lastPrize);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Recording on pause as well as quit lets the gap until the next Start count as idle time.
        if (pauseStatus == true)
        {
            PUKO_LAST_VUNE = DateTime.Now;
        }
    }

    void OnApplicationQuit()
    {
        PUKO_LAST_VUNE = DateTime.Now;
    }
}
