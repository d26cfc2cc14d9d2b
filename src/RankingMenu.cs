/*
 * Builds the ranking screen. fillNewRanking clears the previous rows and sets the title and column
 * headers for one of three views: season total, monthly overall, or one monthly category. It then
 * filters and sorts a copy of the player list and creates and initialises one RankingBar per
 * player. The bars call back into the three modifyText methods, which read four parallel colour
 * arrays. The go methods highlight a tab through changeCurrentColor and rebuild the list from the
 * current or the historical ranking, depending on historyToRetrieve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class RankingMenu : MonoBehaviour
{

    public ScrollRect scroll;
    /// <summary>
    /// Holds every bar created by the last fill so the next fill can destroy them.
    /// </summary>
    public List<RankingBar> lineAdded;
    
    public Text title;
    public GameObject catTitle;
    public GameObject scoreTitle;
    public GameObject pointTitle;

    public Transform barRoot;
    public GameObject rankingBarBig;
    public GameObject rankingBarNeutral;

    /// <summary>
    /// Three label rows, indexed by song difficulty minus one, used as section headers in the
    /// category view.
    /// </summary>
    public RankingBar[] labelDifficultySong;

    /// <summary>
    /// The four colour arrays are read in parallel. Indexes 0 to 3 serve ranks 1, 2, 3 and anything
    /// above, 4 serves an unranked category, and 5 serves the own player, so each array needs at
    /// least six entries.
    /// </summary>
    public Color[] gradiant1;
    public Color[] gradiant2;
    public Color[] shadow;
    public Color[] outline;

    /// <summary>
    /// When empty, the navigation handlers read the current ranking. Otherwise they read the
    /// historical one and show this text as the date in titles.
    /// </summary>
    public String historyToRetrieve;
    public GameObject historyButton;
    private GameObject currentColorButton;
    public GameObject navigation;
    public GameObject disclamer;
    public GameObject[] colorNavigation;
    
    public void fillNewRanking(List<PlayerIFC> allPlayersPassed, bool isGeneral, string dateHistory = "", string category = "")
    {
        // Scrolls back to the top so a new ranking does not open at the old scroll position.
        scroll.verticalNormalizedPosition = 1f;
        
        // Works on a copy so the filtering and sorting below leave the caller's list untouched.
        List<PlayerIFC> allPlayers = new List<PlayerIFC>();
        allPlayers.AddRange(allPlayersPassed);
        
        foreach (RankingBar bar in lineAdded)
        {
            Destroy(bar.gameObject);
        }
        lineAdded.Clear();
        historyButton.SetActive(!isGeneral);
        navigation.SetActive(!isGeneral);
        disclamer.SetActive(isGeneral);

        if (isGeneral)
        {
            title.text = "Classement général : saison 1";
            catTitle.SetActive(false);
            scoreTitle.SetActive(false);
            pointTitle.SetActive(true);

            for (int i = 0; i < 3; i++)
            {
                labelDifficultySong[i].gameObject.SetActive(false);
            }
    
            allPlayers = allPlayers.OrderBy(c => c.overallRank).ToList();
        }
        else if (String.IsNullOrEmpty(category))
        {
            if (!String.IsNullOrEmpty(dateHistory))
            {
                title.text = "Classement du " + dateHistory;
            }
            else
            {
                title.text = "Classement du mois";
            }

            catTitle.SetActive(true);
            scoreTitle.SetActive(false);
            pointTitle.SetActive(false);

            for (int i = 0; i < 3; i++)
            {
                labelDifficultySong[i].gameObject.SetActive(false);
            }

            // The monthly view keeps only players with at least one positive song score.
            allPlayers.RemoveAll(c => !c.songScores.Exists(d => d.songScore > 0));
            allPlayers = allPlayers.OrderBy(c => c.overallRank).ToList();
        }
        else
        {
            if (!String.IsNullOrEmpty(dateHistory))
            {
                title.text = "Classement " + category + " du " + dateHistory;
            }
            else
            {
                title.text = "Classement " + category + " du mois";
            }
            catTitle.SetActive(false);
            scoreTitle.SetActive(true);
            pointTitle.SetActive(false);

            for (int i = 0; i < 3; i++)
            {
                labelDifficultySong[i].gameObject.SetActive(true);
            }

            // After this filter, each remaining player has a song in the category with a positive
            // score, so oneSong below is never null. For a category string other than the three
            // handled, the list stays in its passed order.
            allPlayers.RemoveAll(c => !c.songScores.Exists(d => d.songType == category && d.songScore > 0));
            switch (category)
            {
                case "Speed":
                    allPlayers = allPlayers.OrderBy(c => c.speedRank).ToList();
                    break;
                case "Stamina":
                    allPlayers = allPlayers.OrderBy(c => c.staminaRank).ToList();
                    break;
                case "Timing":
                    allPlayers = allPlayers.OrderBy(c => c.timingRank).ToList();
                    break;
            }
        }

        // Marks which difficulty headers have already been placed in the list.
        bool[] categoryFilled = new bool[3];
        for (int i = 0; i < 3; i++)
        {
            categoryFilled[i] = false;
        }
        
        for (int j = 0; j < allPlayers.Count; j++)
        {
            PlayerIFC actual = allPlayers[j];
            // The first three rows use the larger prefab. All rows are created at the big prefab's
            // pose and then reset relative to barRoot.
            GameObject newLine =
                Instantiate(j < 3 ? rankingBarBig : rankingBarNeutral, rankingBarBig.transform.position, rankingBarBig.transform.rotation);
            newLine.transform.SetParent(barRoot);
            newLine.transform.localPosition = Vector3.zero;
            newLine.transform.localRotation = Quaternion.identity;
            newLine.transform.localScale = Vector3.one;
            
            
            newLine.SetActive(true);
            RankingBar bar = newLine.GetComponent<RankingBar>();
            lineAdded.Add(bar);
            
            if (isGeneral)
            {
                bar.initGeneral(this, actual.overallRank, actual.name, actual.sumRank);
            }
            else if (String.IsNullOrEmpty(category))
            {
                bar.initMonth(this, actual.overallRank, actual.name, actual.speedRank, actual.staminaRank, actual.timingRank);
                bar.hasScoredInCategory(this,
                    actual.songScores.Find(c => c.songType == "Speed" && c.songScore > 0) != null,
                    actual.songScores.Find(c => c.songType == "Stamina" && c.songScore > 0) != null,
                    actual.songScores.Find(c => c.songType == "Timing" && c.songScore > 0) != null
                    );
            }
            else
            {
                // Shows the player's score on the hardest song they scored in this category. For
                // example, with positive scores at difficulties 1 and 3, the difficulty-3 song is
                // used.
                SongScoreIFC oneSong = actual.songScores.Where(c => c.songType == category && c.songScore > 0)
                    .OrderByDescending(c => c.difficulty).FirstOrDefault();

                switch (category)
                {
                    case "Speed":
                        bar.initCategory(this, actual.speedRank, actual.name, oneSong.songScore);
                        break;
                    case "Stamina":
                        bar.initCategory(this, actual.staminaRank, actual.name, oneSong.songScore);
                        break;
                    case "Timing":
                        bar.initCategory(this, actual.timingRank, actual.name, oneSong.songScore);
                        break;
                }
                
                // difficulty is expected to be 1 to 3. The first time a difficulty appears, its
                // label is moved to the end of barRoot before this bar is appended. It therefore
                // sits directly above the first player whose top song has that difficulty.
                if (!categoryFilled[oneSong.difficulty - 1])
                {
                    categoryFilled[oneSong.difficulty - 1] = true;
                    labelDifficultySong[oneSong.difficulty - 1].transform.SetAsLastSibling();
                    labelDifficultySong[oneSong.difficulty - 1].nameText.text = oneSong.songName + " :";
                }
            }
            
            // Appending each bar in turn keeps the sibling order equal to the sorted order.
            bar.transform.SetAsLastSibling();
        }

        // Headers for difficulties that no listed player reached stay hidden.
        for (int i = 0; i < 3; i++)
        {
            if (!categoryFilled[i])
            {
                labelDifficultySong[i].gameObject.SetActive(false);
            }
        }
    }

    public void modifyTextWithRank(int rank, Text text)
    {
        // The rank is clamped to 1..4 before indexing. Rank 1 uses index 0, rank 7 uses index 3
        // like every rank above 3, and 0 or negative ranks use index 0.
        text.GetComponent<Gradient>().StartColor = gradiant1[Mathf.Clamp(rank, 1, 4) - 1];
        text.GetComponent<Gradient>().EndColor = gradiant2[Mathf.Clamp(rank, 1, 4) - 1];
        text.GetComponent<Shadow>().effectColor = shadow[Mathf.Clamp(rank, 1, 4) - 1];
        text.GetComponent<Outline>().effectColor = outline[Mathf.Clamp(rank, 1, 4) - 1];
    }
    public void modifyTextWithNoRank(Text text)
    {
        // Index 4 holds the colours for a category the player has no score in.
        text.GetComponent<Gradient>().StartColor = gradiant1[4];
        text.GetComponent<Gradient>().EndColor = gradiant2[4];
        text.GetComponent<Shadow>().effectColor = shadow[4];
        text.GetComponent<Outline>().effectColor = outline[4];
    }
    
    public void modifyTextWithMyRank(Text text)
    {
        // Index 5 holds the own-player colours. The bars apply these after the rank colours so the
        // player's own line stands out whatever the rank.
        text.GetComponent<Gradient>().StartColor = gradiant1[5];
        text.GetComponent<Gradient>().EndColor = gradiant2[5];
        text.GetComponent<Shadow>().effectColor = shadow[5];
        text.GetComponent<Outline>().effectColor = outline[5];
    }

    /// <summary>
    /// Passes isGeneral false with no category, so this shows the monthly overall view of the
    /// current or historical data. The season total view needs a direct call with isGeneral true.
    /// </summary>
    public void goGeneral()
    {
        changeCurrentColor(0);
        fillNewRanking(String.IsNullOrEmpty(historyToRetrieve) ? RetrieveIFC.instance.currentRanking : RetrieveIFC.instance.historicalRanking, false, historyToRetrieve, String.Empty);
    }
    
    public void goSpeed()
    {
        changeCurrentColor(1);
        fillNewRanking(String.IsNullOrEmpty(historyToRetrieve) ? RetrieveIFC.instance.currentRanking : RetrieveIFC.instance.historicalRanking, false, historyToRetrieve, "Speed");
    }
    
    public void goStamina()
    {
        changeCurrentColor(2);
        fillNewRanking(String.IsNullOrEmpty(historyToRetrieve) ? RetrieveIFC.instance.currentRanking : RetrieveIFC.instance.historicalRanking, false, historyToRetrieve, "Stamina");
    }
    
    public void goTiming()
    {
        changeCurrentColor(3);
        fillNewRanking(String.IsNullOrEmpty(historyToRetrieve) ? RetrieveIFC.instance.currentRanking : RetrieveIFC.instance.historicalRanking, false, historyToRetrieve, "Timing");
    }

    /// <summary>
    /// Hides the previously highlighted tab before showing the one at colorButton. The go methods
    /// use 0 for overall, 1 for Speed, 2 for Stamina and 3 for Timing.
    /// </summary>
    public void changeCurrentColor(int colorButton)
    {
        if (currentColorButton != null)
        {
            currentColorButton.SetActive(false);
        }

        currentColorButton = colorNavigation[colorButton];
        currentColorButton.SetActive(true);
    }

    /// <summary>
    /// Opens the History menu with an empty argument. historyToRetrieve is not changed here.
    /// </summary>
    public void goHistory()
    {
        MainUIManager.instance.goToMenu("History", String.Empty, true);
    }
}
