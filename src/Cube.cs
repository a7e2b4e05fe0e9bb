/*
 * Places a hidden prize in one block of the dig grid. Each block has eleven prize objects, and at
 * most one is shown after each roll. showASecret reads the block's row from its y position, hides
 * every prize, then rolls to decide whether one is shown and which. Deeper rows can also reveal
 * prizes 8 to 10.
 */
using UnityEngine;

public class Cube : MonoBehaviour {
    public int posOfCube;
    public GameObject gold_0;
    public GameObject gold_1;
    public GameObject gold_2;
    public GameObject gold_3;
    public GameObject gold_4;
    public GameObject gold_5;
    public GameObject gold_6;
    public GameObject gold_7;
    public GameObject gold_8;
    public GameObject gold_9;
    public GameObject gold_10;

    public void showASecret()
    {
        // Rows sit at y = -1 - 1.6·row, so this recovers the row. A block at y = -7.4 gives |(1 -
        // 7.4) / 1.6| = 4, and the top row at y = -1 gives 0.
        posOfCube = Mathf.RoundToInt(Mathf.Abs((1+ transform.position.y) / 1.6f));

        gold_0.SetActive(false);
        gold_1.SetActive(false);
        gold_2.SetActive(false);
        gold_3.SetActive(false);
        gold_4.SetActive(false);
        gold_5.SetActive(false);
        gold_6.SetActive(false);
        gold_7.SetActive(false);
        gold_8.SetActive(false);
        gold_9.SetActive(false);
        gold_10.SetActive(false);

        // Integer Random.Range excludes its upper bound, so r runs from 1 to 10 and the inner
        // calls pick indexes 1 to 6.
        int r = Random.Range(1, 11);

        // Rows 0 to 4 show one of prizes 1 to 6 when r is 7 to 10, a 40% chance. From row 5, an r
        // of 8, 9 or 10 picks that prize, and an r of 5 to 7 picks one of 1 to 6, so 60% of deeper
        // blocks show something.
        if (posOfCube <= 4 && r>= 7) {
            getGameObjectForIndex(Random.Range(1, 7)).SetActive(true);
        } else if (posOfCube >= 5) {
            if (r == 8)
            {
                gold_8.SetActive(true);
            }
            else if (r == 9)
            {
                gold_9.SetActive(true);
            }
            else if (r == 10)
            {
                gold_10.SetActive(true);
            }
            else if (r >= 5)
            {
                getGameObjectForIndex(Random.Range(1, 7)).SetActive(true);
            }
        }
    }

    /// <summary>
    /// Any index outside 0 to 10 falls back to gold_0.
    /// </summary>
    GameObject getGameObjectForIndex(int index)
    {
        switch (index)
        {
            case 0: return gold_0;
            case 1: return gold_1;
            case 2: return gold_2;
            case 3: return gold_3;
            case 4: return gold_4;
            case 5: return gold_5;
            case 6: return gold_6;
            case 7: return gold_7;
            case 8: return gold_8;
            case 9: return gold_9;
            case 10: return gold_10;
            default: return gold_0;
        }
    }
}
