/*
 * Builds one clickable row per past month, newest first, by cloning a template line; clicking a
 * row opens the rank history menu with that row's month label as its argument.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class HistoryMenu : MonoBehaviour
{
    public Transform root;
    public GameObject historyLine;

    void Start()
    {
        DateTime monthToDisplay = DateTime.Now;
        monthToDisplay = monthToDisplay.AddMonths(-1);
        // Starts one month back and walks backward until the month number is 8 or less in a year
        // not above the fixed year bound; labels are zero-padded, so month 3 shows as 03.
        while(monthToDisplay.Month > 8 || monthToDisplay.Year > 2016)
        {
            GameObject instantiatedHistoryLine = Instantiate(historyLine, historyLine.transform.position, historyLine.transform.rotation);
            instantiatedHistoryLine.transform.SetParent(root);
            instantiatedHistoryLine.transform.localScale = Vector3.one;
            instantiatedHistoryLine.transform.localPosition = Vector3.zero;
            instantiatedHistoryLine.transform.GetChild(0).GetComponent<Text>().text = monthToDisplay.Month.ToString("00") + "/" + monthToDisplay.Year.ToString("0000");
            instantiatedHistoryLine.SetActive(true);
            instantiatedHistoryLine.transform.SetAsLastSibling();

            monthToDisplay = monthToDisplay.AddMonths(-1);
        }
    }

    public void goToHistory(GameObject clickObject)
    {
        MainUIManager.instance.goToMenu("RankHistory", clickObject.GetComponent<Text>().text, true);
    }
}
