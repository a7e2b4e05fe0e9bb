/*
 * Keeps the player's money and three upgrade levels in PlayerPrefs and refreshes the upgrade
 * panel. Money lives in localMoney and is written to MONEY on each checkButtonStates call, which
 * also recolors each button by affordability and rewrites the labels. getUpgradeValue gives each
 * level's price and getDisplayValue the stat it shows. Digger, GameManager and the idle rate read
 * levels and prices through the static instance set in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeManager : MonoBehaviour
{
    public Sprite availableSprite;
    public Sprite unavailableSprite;
    public Button upgrade_1_button;
    public Button upgrade_2_button;
    public Button upgrade_3_button;
    public Text upgrade_1_value_text;
    public Text upgrade_2_value_text;
    public Text upgrade_3_value_text;
    public Text upgrade_1_upgrade_value_text;
    public Text upgrade_2_upgrade_value_text;
    public Text upgrade_3_upgrade_value_text;

    public Text moneyText;

    /// <summary>
    /// Working balance; MONEY holds only the saved copy, which checkButtonStates updates.
    /// </summary>
    private double localMoney;

    public static UpgradeManager instance;

    public double MONEY
    {
        get
        {
            // Stored as a string because PlayerPrefs has no double. The setter drops fractions, so
            // 12.9 is saved as 12, while localMoney keeps the fraction until the next load.
            return double.Parse(PlayerPrefs.GetString("MONEY", "0"));
        }

        set
        {
            PlayerPrefs.SetString("MONEY", Math.Truncate(value).ToString());
        }
    }

    public int UPGRADE_1_LEVEL
    {
        get
        {
            // Levels start at 1 when nothing is stored, which keeps Digger's divisor above zero
            // for untouched saves.
            return PlayerPrefs.GetInt("UPGRADE_1_LEVEL", 1);
        }

        set
        {
            PlayerPrefs.SetInt("UPGRADE_1_LEVEL", value);
        }
    }

    public int UPGRADE_2_LEVEL
    {
        get
        {
            return PlayerPrefs.GetInt("UPGRADE_2_LEVEL", 1);
        }

        set
        {
            PlayerPrefs.SetInt("UPGRADE_2_LEVEL", value);
        }
    }

    public int UPGRADE_3_LEVEL
    {
        get
        {
            return PlayerPrefs.GetInt("UPGRADE_3_LEVEL", 1);
        }

        set
        {
            PlayerPrefs.SetInt("UPGRADE_3_LEVEL", value);
        }
    }
    
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        localMoney = MONEY;
        moneyText.text = localMoney.ToString("N0") + " $";
        checkButtonStates();
    }

    void Update()
    {
        // M adds 100. D wipes every PlayerPrefs key, including the sound and consent flags, then
        // shows zero money.
        if (Input.GetKeyDown(KeyCode.M))
        {
            earnMoney(100);
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
            PlayerPrefs.DeleteAll();
            localMoney = 0;
            checkButtonStates();
            moneyText.text = localMoney.ToString("N0") + " $";
        }
    }

    public void earnMoney(double amount)
    {
        localMoney += amount;
        checkButtonStates();
        moneyText.text = localMoney.ToString("N0") + " $";
    }

    public void checkButtonStates()
    {
        // Saving here writes each earning and purchase at once, since both end in this call.
        MONEY = localMoney;
        moneyText.text = localMoney.ToString("N0") + " $";

        if (localMoney >= getUpgradeValue(1))
        {
            upgrade_1_button.image.sprite = availableSprite;
        }
        else
        {
            upgrade_1_button.image.sprite = unavailableSprite;
        }
        upgrade_1_value_text.text = getDisplayValue(1).ToString("N0") + " lt";
        upgrade_1_upgrade_value_text.text = "$" + getUpgradeValue(1).ToString("N0");

        if (localMoney >= getUpgradeValue(2))
        {
            upgrade_2_button.image.sprite = availableSprite;
        }
        else
        {
            upgrade_2_button.image.sprite = unavailableSprite;
        }
        upgrade_2_value_text.text = getDisplayValue(2).ToString("N0")+" m";
        upgrade_2_upgrade_value_text.text = "$" + getUpgradeValue(2).ToString("N0");

        if (localMoney >= getUpgradeValue(3))
        {
            upgrade_3_button.image.sprite = availableSprite;
        }
        else
        {
            upgrade_3_button.image.sprite = unavailableSprite;
        }
        upgrade_3_value_text.text = "+$" + getDisplayValue(3).ToString("N0") + " / h";
        upgrade_3_upgrade_value_text.text = "$" + getUpgradeValue(3).ToString("N0");

        // Also refreshes the maximum-liters label that GameManager shows.
        GameManager.instance.maxLiterText.text = "" + instance.getDisplayValue(1) + " lt";
    }

    public void upgradeButtonClicked(int upgradeType)
    {
        // This default matters only for an upgradeType outside 1 to 3, where nothing is bought.
        double value = getUpgradeValue(1);
        switch (upgradeType)
        {
            case 1:
                value = getUpgradeValue(1);
                // A purchase needs the full price. The level rises by one, and checkButtonStates
                // saves the new balance. At level 1, spending 100 on upgrade 1 reaches level 2,
                // whose price is 15·4 + 210 - 20 = 250.
                if (localMoney >= value)
                {
                    localMoney -= value;
                    UPGRADE_1_LEVEL++;
                    checkButtonStates();
                }
                break;

            case 2:
                value = getUpgradeValue(2);
                if (localMoney >= value)
                {
                    localMoney -= value;
                    UPGRADE_2_LEVEL++;
                    checkButtonStates();
                }
                break;

            case 3:
                value = getUpgradeValue(3);
                if (localMoney >= value)
                {
                    localMoney -= value;
                    UPGRADE_3_LEVEL++;
                    checkButtonStates();
                }
                break;
        }
    }

    /// <summary>
    /// A flat rate at low levels. Level 6 or below earns 0.0088194 × 86400 = 762 a day, and levels
    /// 7 to 9 earn 960 a day. From level 10 a day earns the third upgrade's price.
    /// </summary>
    public double getIdleWinningForOneSecond()
    {
        if (UPGRADE_3_LEVEL <= 6)
        {
            return 0.008819444444444444d;
        }
        else if (UPGRADE_3_LEVEL <= 9)
        {
            return 0.011111111111111112d;
        }
        else
        {
            return getUpgradeValue(3) / 86400d;
        }
    }

	public double getUpgradeValue(int upgradeType)
	{
    	switch (upgradeType)
        {
            case 1:
                // Prices grow quadratically. Upgrade 1 costs 100, 250 and 430 at levels 1 to 3.
                // Upgrade 2 costs 100, 190 and 310. Upgrade 3 costs 100, 200 and 400.
                return ((15 * (UPGRADE_1_LEVEL * UPGRADE_1_LEVEL)) + (105 * UPGRADE_1_LEVEL)) - 20;
            case 2:
                return ((15 * (UPGRADE_2_LEVEL * UPGRADE_2_LEVEL)) + (45 * UPGRADE_2_LEVEL)) + 40;
            case 3:
                return (50 * (UPGRADE_3_LEVEL * UPGRADE_3_LEVEL)) - (50 * UPGRADE_3_LEVEL) + 100;

        }
        // Any other type costs 100.
        return 100;
    }

    public int getDisplayValue(int upgradeType)
    {
        switch (upgradeType)
        {
            case 1:
            // Upgrade 1 shows 15 liters at level 1 and 3 more per level. Upgrade 2 shows 30 m and
            // 10 more per level. Upgrade 3 shows 120 at level 1, labeled per hour.
            return (12 + 3 * UPGRADE_1_LEVEL);
			case 2:
			return (20 + 10*UPGRADE_2_LEVEL);
			case 3:
			return (10*(UPGRADE_3_LEVEL * UPGRADE_3_LEVEL)) + (10 * UPGRADE_3_LEVEL) + 100;
		}
        return 1;
        
    }

	/// <summary>
	/// GetMeter returns the upgrade 2 stat and GetFishCapacity the upgrade 1 stat.
	/// </summary>
	public int GetMeter(){
		return getDisplayValue (2);
	}

	public int GetFishCapacity(){
		return getDisplayValue (1);
	}
}
