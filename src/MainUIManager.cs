/*
 * Runs the app's startup loading sequence and its menu navigation. Start shows a loading screen
 * and polls RetrieveIFC until the ranking, songs, score, players and suggestions data are ready,
 * enabling main-menu buttons as each part arrives; it also starts a winner announcement when the
 * stored visit month differs from the current one. goToMenu picks the outgoing and incoming menu,
 * records the Back target through setReturnMenu and runs switchMenu. switchMenu slides a fade
 * panel across the screen, swaps the menus, optionally waits for a history table, then slides the
 * panel away. isSwitching allows one transition at a time, so every path that starts no coroutine
 * must clear it itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Serializable, so Unity can show and store these fields in the inspector.
/// </summary>
[Serializable]
public class PlayerDescIFC
{
    public string name;
    public string uri;
    public Texture avatar;
    public string since;
    public string location;
}

/// <summary>
/// One ranking entry; checkForMarkMainMenu finds the saved profile's entry by a case-insensitive
/// name match and scans its songScores.
/// </summary>
[Serializable]
public class PlayerIFC
{
    public string name;
    public int overallRank;
    public List<int> historyOverallRank;
    public int sumRank;
    public int speedRank;
    public int staminaRank;
    public int timingRank;
    public List<SongScoreIFC> songScores;
}

/// <summary>
/// checkForMarkMainMenu treats a songType of "Speed", "Stamina" or "Timing" with a songScore above
/// zero as a played challenge.
/// </summary>
[Serializable]
public class SongScoreIFC
{
    public string songName;
    public float songScore;
    public string songType;
    public int difficulty;
}

/// <summary>
/// Menus are shown and hidden through the first child of each menu component, not the component's
/// own GameObject.
/// </summary>
public class MainUIManager : MonoBehaviour
{
    /// <summary>
    /// Holds the names switchMenu assigns ("MainMenu", "DefiMenu", "RankMenu", "MyProfileMenu"...),
    /// which differ from the keys goToMenu accepts; setAutoReturnMenu accepts both forms for some
    /// menus.
    /// </summary>
    public string currentMenu = "MainMenu";
    /// <summary>
    /// An empty value means Escape does nothing; switchMenu clears it on arrival at the main menu.
    /// </summary>
    public string backMenu = string.Empty;
    public static MainUIManager instance;

    /// <summary>
    /// Stored as a two-digit month, a slash and a four-digit year; Start and waitForHistory split
    /// it on the slash to compare with the clock.
    /// </summary>
    string lastMonthNotified;

    public MainMenu mainMenu;
    public DefiMenu defiMenu;
    public RankingMenu rankingMenu;
    public LoadingMenu loadingMenu;
    public WinnerMenu winnerMenu;
    public HistoryMenu historyMenu;
    public SubmitMenu submitMenu;
    public BackButtonManager backButton;
    public ProfileMenu profileMenu;
    public VoteMenu voteMenu;

    /// <summary>
    /// The panel moves from startFade's x to 0 to cover the screen, then from 0 to endFade's x to
    /// uncover it.
    /// </summary>
    public Transform fade;
    public Transform startFade;
    public Transform endFade;

    /// <summary>
    /// The "Profile" case uses it both as the menu to hide and as the Back target.
    /// </summary>
    public GameObject currentMenuContent;
    public GameObject backMenuContent;

    /// <summary>
    /// Empty when no profile name is saved; "MyProfile" then opens the name prompt instead.
    /// </summary>
    public string savedProfile;
    public bool dataOld = false;

    /// <summary>
    /// Set by goToMenu or Update before a transition starts and cleared when switchMenu finishes;
    /// while set, new requests are dropped.
    /// </summary>
    bool isSwitching = false;

    public bool blockMainBack = false;
    /// <summary>
    /// Acts like an Escape press; Update resets it only when a Back target exists, so otherwise it
    /// stays set.
    /// </summary>
    public bool fakeInputBack = false;

    /// <summary>
    /// Only the first instance becomes the singleton; later ones leave it untouched.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
            instance = this;
        Application.targetFrameRate = 60;
        Screen.fullScreen = false;
    }

    /// <summary>
    /// Runs as a coroutine, so each wait loop yields a frame until the next data part is ready.
    /// </summary>
    IEnumerator Start()
    {
        loadingMenu.gameObject.SetActive(true);
        loadingMenu.textLoading.text = "Chargement des données...";
        mainMenu.myProgressionMenu.interactable = false;
        mainMenu.suggestionMenu.interactable = false;
        mainMenu.myRankingMenu.interactable = false;

        // A saved but empty profile name gets the same generic greeting as no saved name.
        if (PlayerPrefs.HasKey("profilename"))
        {
            string profileN = PlayerPrefs.GetString("profilename");
            if (!string.IsNullOrEmpty(profileN))
            {
                mainMenu.welcomeText.text = "Welcome back,\n" + profileN + " !";
            }
            else
            {
                mainMenu.welcomeText.text = "Welcome back !";
            }
        }
        else
        {
            mainMenu.welcomeText.text = "Welcome back !";
        }

        yield return 0;
        // On the first run the current month is stored, so the month check below cannot trigger an
        // announcement.
        if (PlayerPrefs.HasKey("lastMonthVisit"))
        {
            lastMonthNotified = PlayerPrefs.GetString("lastMonthVisit");
        }
        else
        {
            // For example, month 3 is written as "03".
            lastMonthNotified = DateTime.Now.Month.ToString("00") + "/" + DateTime.Now.Year.ToString("0000");
            PlayerPrefs.SetString("lastMonthVisit", lastMonthNotified);
        }

        // Any other stored month, of this year or an earlier one, triggers the winner announcement.
        if (DateTime.Now.Month != int.Parse(lastMonthNotified.Split('/')[0]) || DateTime.Now.Year != int.Parse(lastMonthNotified.Split('/')[1]))
        {
            // waitForHistory runs alongside the rest of Start and waits for the same ranking
            // readiness on its own.
            rankingMenu.historyToRetrieve = lastMonthNotified;
            CloudConnector.GetTable(lastMonthNotified);
            StartCoroutine(waitForHistory());
        }
        loadingMenu.textLoading.text = "Chargement des données...";
        while (!RetrieveIFC.instance.isPartReady(SongOrScore.Ranking))
        {
            yield return 0;
        }
        mainMenu.particleRanking.gameObject.SetActive(true);
        mainMenu.particlePlayers.gameObject.SetActive(true);
        mainMenu.particleSuggestions.gameObject.SetActive(true);
        // Their readiness is awaited later by waitForProfileMenu and waitForSuggestionsMenu; the
        // particles stay on until then.
        CloudConnector.GetTable("Players");
        CloudConnector.GetTable("Suggestions");

        loadingMenu.gameObject.SetActive(false);

        mainMenu.menu.SetActive(true);

        if (PlayerPrefs.HasKey("profilename"))
        {
            savedProfile = PlayerPrefs.GetString("profilename");
        }
        else
        {
            savedProfile = string.Empty;
            // The profileTuto flag makes the name prompt appear only on the first launch without a
            // profile.
            if (!PlayerPrefs.HasKey("profileTuto"))
            {
                PlayerPrefs.SetInt("profileTuto", 1);
                mainMenu.whoisMenu.SetActive(true);
                mainMenu.particleRanking.gameObject.SetActive(false);
                mainMenu.particlePlayers.gameObject.SetActive(false);
            }
        }
        // The ranking button and the challenge markers need both songs and scores, so they wait
        // for both.
        while (!RetrieveIFC.instance.isPartReady(SongOrScore.Songs) || !RetrieveIFC.instance.isPartReady(SongOrScore.Score))
        {
            yield return 0;
        }
        mainMenu.myRankingMenu.interactable = true;
        mainMenu.particleRanking.gameObject.SetActive(false);

        yield return 0;
        checkForMarkMainMenu();
        defiMenu.refreshPlayerCheckMark();
        StartCoroutine(waitForProfileMenu());
        StartCoroutine(waitForSuggestionsMenu());
    }

    /// <summary>
    /// Unlocks the progression button once the Players table requested in Start is ready.
    /// </summary>
    IEnumerator waitForProfileMenu()
    {
        while (!RetrieveIFC.instance.isPartReady(SongOrScore.Players))
        {
            yield return 0;
        }

        mainMenu.myProgressionMenu.interactable = true;
        mainMenu.particlePlayers.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the low-suggestions marker and unlocks the suggestions button once the Suggestions
    /// table is ready.
    /// </summary>
    IEnumerator waitForSuggestionsMenu()
    {
        while (!RetrieveIFC.instance.isPartReady(SongOrScore.suggestions))
        {
            yield return 0;
        }

        checkForMarkSuggestion();
        mainMenu.suggestionMenu.interactable = true;
        mainMenu.particleSuggestions.gameObject.SetActive(false);
    }

    /// <summary>
    /// If the saved profile is not in the current ranking, both markers keep their state. Otherwise
    /// "done" shows only when Speed, Stamina and Timing each have a score above zero.
    /// </summary>
    public void checkForMarkMainMenu()
    {
        PlayerIFC myPlayer = RetrieveIFC.instance.currentRanking.Find(c => c.name.ToLower().Equals(savedProfile.ToLower()));
        if (myPlayer != null)
        {
            if (myPlayer.songScores.Find(c => c.songType == "Speed" && c.songScore > 0) != null)
            {
                if (myPlayer.songScores.Find(c => c.songType == "Stamina" && c.songScore > 0) != null)
                {
                    if (myPlayer.songScores.Find(c => c.songType == "Timing" && c.songScore > 0) != null)
                    {
                        mainMenu.doneAllChallenge.SetActive(true);
                        mainMenu.challengeToDo.SetActive(false);
                        return;
                    }
                }
            }
            mainMenu.doneAllChallenge.SetActive(false);
            mainMenu.challengeToDo.SetActive(true);
        }
    }

    /// <summary>
    /// Checks seven buckets of songs with status "ok" (case-insensitive): Speed and Stamina at
    /// levels up to 11, 12 to 14 and 15 or more, and Timing up to 11. Any empty bucket shows the
    /// marker; nothing here hides it again.
    /// </summary>
    public void checkForMarkSuggestion()
    {
        if (!RetrieveIFC.instance.allVoteSong.Exists(c => c.type == "Speed" && c.level <= 11 && c.status.ToLower() == "ok") ||
            !RetrieveIFC.instance.allVoteSong.Exists(c => c.type == "Speed" && c.level >= 12 && c.level <= 14 && c.status.ToLower() == "ok") ||
            !RetrieveIFC.instance.allVoteSong.Exists(c => c.type == "Speed" && c.level >= 15 && c.status.ToLower() == "ok") ||
            !RetrieveIFC.instance.allVoteSong.Exists(c => c.type == "Stamina" && c.level <= 11 && c.status.ToLower() == "ok") ||
            !RetrieveIFC.instance.allVoteSong.Exists(c => c.type == "Stamina" && c.level >= 12 && c.level <= 14 && c.status.ToLower() == "ok") ||
            !RetrieveIFC.instance.allVoteSong.Exists(c => c.type == "Stamina" && c.level >= 15 && c.status.ToLower() == "ok") ||
            !RetrieveIFC.instance.allVoteSong.Exists(c => c.type == "Timing" && c.level <= 11 && c.status.ToLower() == "ok"))
        {
            mainMenu.notEnoughEntry.SetActive(true);
        }
    }

    /// <summary>
    /// If the song month is not ready, the stored month is left unchanged, so the same check runs
    /// again on the next launch.
    /// </summary>
    IEnumerator waitForHistory()
    {
        while (!RetrieveIFC.instance.isPartReady(SongOrScore.Ranking))
        {
            yield return 0;
        }

        if (RetrieveIFC.instance.isSongMonthReady)
        {
            while (!RetrieveIFC.instance.isAppReady())
            {
                yield return 0;
            }
            mainMenu.nouvDefi.SetActive(true);
            winnerMenu.historyDate = lastMonthNotified;
            // The current month is stored before the winners appear, so the announcement is shown
            // only once per month change.
            lastMonthNotified = DateTime.Now.Month.ToString("00") + "/" + DateTime.Now.Year.ToString("0000");
            PlayerPrefs.SetString("lastMonthVisit", lastMonthNotified);

            while (!RetrieveIFC.instance.historyRetrieved || !RetrieveIFC.instance.isPartReady(SongOrScore.Players))
            {
                yield return 0;
            }
            winnerMenu.refreshWinners();
            winnerMenu.open();
        }
    }

    /// <summary>
    /// param is read only by "RankHistory" (history key) and "Profile" (player name); reloadSongs
    /// becomes switchMenu's loadHistory flag.
    /// </summary>
    public void goToMenu(string menu, string param = "", bool reloadSongs = true)
    {
        if (isSwitching)
            return;

        isSwitching = true;

        switch (menu)
        {
            case "MainMenu":
                StartCoroutine(switchMenu(currentMenuContent, mainMenu.transform.GetChild(0).gameObject, "MainMenu"));
                break;
            case "Defi":
                defiMenu.contentSlider.localPosition = new Vector3(defiMenu.contentSlider.localPosition.x, 0, defiMenu.contentSlider.localPosition.z);
                // Whole days until the first of next month, plus one. For example, at noon on the
                // 30th of a 31-day month the difference is 1.5 days, truncated to 1, shown as 2.
                int day = (int)((new DateTime(DateTime.Now.AddMonths(1).Year, DateTime.Now.AddMonths(1).Month, 1)) - DateTime.Now).TotalDays + 1;
                defiMenu.disclamer.text = "Il reste " + day + " jours";

                if (!RetrieveIFC.instance.isSongMonthReady)
                {
                    defiMenu.disclamer.text = "Le défi est terminé !";
                }
                defiMenu.showHelp();
                setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                StartCoroutine(switchMenu(mainMenu.transform.GetChild(0).gameObject, defiMenu.transform.GetChild(0).gameObject, "DefiMenu"));
                break;
            case "RankMonth":
                // Clearing the key makes goGeneral show the current month instead of a history.
                rankingMenu.historyToRetrieve = string.Empty;
                rankingMenu.goGeneral();
                setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                StartCoroutine(switchMenu(mainMenu.transform.GetChild(0).gameObject, rankingMenu.transform.GetChild(0).gameObject, "RankMenu"));
                break;
            case "RankGeneral":
                rankingMenu.historyToRetrieve = string.Empty;
                rankingMenu.fillNewRanking(RetrieveIFC.instance.overallRanking, true);
                setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                StartCoroutine(switchMenu(mainMenu.transform.GetChild(0).gameObject, rankingMenu.transform.GetChild(0).gameObject, "RankMenu"));
                break;
            case "History":
                setReturnMenu(rankingMenu.transform.GetChild(0).gameObject, "RankMenu");
                StartCoroutine(switchMenu(rankingMenu.transform.GetChild(0).gameObject, historyMenu.transform.GetChild(0).gameObject, "History"));
                break;
            case "RankHistory":
                // With reloadSongs false the history ranking opens from the main menu and Back
                // leads there; otherwise it opens from the history list and Back returns to it.
                rankingMenu.historyToRetrieve = param;
                if (!reloadSongs)
                {
                    rankingMenu.goGeneral();
                    setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                    StartCoroutine(switchMenu(mainMenu.transform.GetChild(0).gameObject, rankingMenu.transform.GetChild(0).gameObject, "RankHistory", reloadSongs));
                }
                else
                {
                    setReturnMenu(historyMenu.transform.GetChild(0).gameObject, "History");
                    StartCoroutine(switchMenu(historyMenu.transform.GetChild(0).gameObject, rankingMenu.transform.GetChild(0).gameObject, "RankHistory", reloadSongs));
                }
                break;
            case "SubmitMenu":
                submitMenu.init();
                submitMenu.activeMenu = true;
                setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                StartCoroutine(switchMenu(mainMenu.transform.GetChild(0).gameObject, submitMenu.transform.GetChild(0).gameObject, "SubmitMenu"));
                break;
            case "MyProfile":
                // No coroutine starts here, so isSwitching is cleared directly.
                if (string.IsNullOrEmpty(savedProfile))
                {
                    mainMenu.whoisMenu.SetActive(true);
                    isSwitching = false;
                }
                else
                {
                    profileMenu.initProfileMenu(savedProfile, true);
                    setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                    StartCoroutine(switchMenu(mainMenu.transform.GetChild(0).gameObject, profileMenu.transform.GetChild(0).gameObject, "MyProfileMenu"));
                }
                break;
            case "Profile":
                // Without player data the request is dropped and the flag reset.
                if (RetrieveIFC.instance.allPlayerProps == null || RetrieveIFC.instance.allPlayerProps.Count <= 0)
                {
                    isSwitching = false;
                    return;
                }
                profileMenu.initProfileMenu(param);
                // Back returns to whichever menu was showing when the profile was opened.
                setReturnMenu(currentMenuContent, currentMenu);
                StartCoroutine(switchMenu(currentMenuContent, profileMenu.transform.GetChild(0).gameObject, "ProfileMenu"));
                break;
            case "Suggestion":
                if (!RetrieveIFC.instance.isPartReady(SongOrScore.suggestions))
                {
                    isSwitching = false;
                    return;
                }
                // The vote menu is built only once and reused on later visits.
                if (!voteMenu.isInit())
                {
                    voteMenu.initSuggestionMenu();
                }
                setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                StartCoroutine(switchMenu(mainMenu.transform.GetChild(0).gameObject, voteMenu.transform.GetChild(0).gameObject, "SuggestionMenu"));
                break;

        }
    }

    /// <summary>
    /// Takes 0.25 s of sliding in, swaps the menus, then 0.25 s of sliding out; isSwitching stays
    /// set for the whole run.
    /// </summary>
    IEnumerator switchMenu(GameObject disappear, GameObject appear, string newMenu, bool loadHistory = false)
    {
        fade.position = startFade.position;
        fade.gameObject.SetActive(true);
        float time = 0f;

        while (time < 0.25f)
        {
            // For example, at time 0.125 the panel's x is halfway between startFade's x and 0.
            fade.transform.localPosition = new Vector3(Mathf.Lerp(startFade.transform.localPosition.x, 0, time / 0.25f), startFade.transform.localPosition.y, startFade.transform.localPosition.z);
            time += Time.deltaTime;
            yield return 0;
        }
        // The last frame can stop short of 0.25 s, so the position is snapped to fully covered.
        fade.transform.localPosition = Vector3.zero;
        disappear.SetActive(false);
        appear.SetActive(true);
        // currentMenu still holds the old menu here, so this runs when leaving the main menu.
        if (currentMenu == "MainMenu")
        {
            backButton.enableBack();
            mainMenu.bigArrow.SetActive(false);
        }

        if (currentMenu == "SubmitMenu")
        {
            submitMenu.activeMenu = false;
        }

        // Entering the ranking with a leftover history key switches it back to the current month.
        if (!string.IsNullOrEmpty(rankingMenu.historyToRetrieve) && newMenu == "RankMenu")
        {
            rankingMenu.historyToRetrieve = string.Empty;
            rankingMenu.goGeneral();
        }

        currentMenu = newMenu;
        currentMenuContent = appear;

        if (currentMenu == "MainMenu")
        {
            backButton.disableBack();
            mainMenu.bigArrow.SetActive(true);
            mainMenu.menu.SetActive(true);
            mainMenu.menu2.SetActive(false);
            backMenu = string.Empty;
            backMenuContent = null;
        }

        if (loadHistory)
        {
            // The table is fetched only when the requested history differs from the one already
            // loaded; the loading screen stays up until it arrives.
            if (rankingMenu.historyToRetrieve != RetrieveIFC.instance.currentHistoryLoaded)
            {
                RetrieveIFC.instance.historyRetrieved = false;
                CloudConnector.GetTable(rankingMenu.historyToRetrieve);
                loadingMenu.gameObject.SetActive(true);
                loadingMenu.textLoading.text = "Récupération de l'historique...";
                while (!RetrieveIFC.instance.historyRetrieved)
                {
                    yield return 0;
                }
                loadingMenu.gameObject.SetActive(false);
            }
            rankingMenu.goGeneral();
        }
        
            // Restarts the timer for the slide-out phase.
            time = 0f;
        while (time < 0.25f)
        {
            fade.transform.localPosition = new Vector3(Mathf.Lerp(0, endFade.transform.localPosition.x, time / 0.25f), endFade.transform.localPosition.y, endFade.transform.localPosition.z);
            time += Time.deltaTime;
            yield return 0;
        }
        fade.gameObject.SetActive(false);
        isSwitching = false;
    }

    /// <summary>
    /// Escape or fakeInputBack goes to the stored Back target, but only when no transition is
    /// running and main-menu Back is not blocked.
    /// </summary>
    private void Update()
    {
        if (!blockMainBack && !isSwitching)
        {
            if (Input.GetKeyDown(KeyCode.Escape) || fakeInputBack)
            {
                if (!string.IsNullOrEmpty(backMenu))
                {
                    fakeInputBack = false;
                    isSwitching = true;
                    // The coroutine runs until its first yield, then setAutoReturnMenu sets the
                    // new Back target from the destination's name. For example, returning to
                    // "History" makes Back lead to the ranking menu.
                    StartCoroutine(switchMenu(currentMenuContent, backMenuContent, backMenu));
                    setAutoReturnMenu(backMenu);
                }
            }
        }
    }

    /// <summary>
    /// Names without a case, such as "MainMenu" or "ProfileMenu", leave the Back target unchanged.
    /// </summary>
    public void setAutoReturnMenu(string comingMenu)
    {
        switch (comingMenu)
        {
            case "Defi":
            case "DefiMenu":
                setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                break;
            case "RankMonth":
                setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                break;
            case "RankGeneral":
                setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                break;
            case "RankMenu":
                setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                break;
            case "History":
                setReturnMenu(rankingMenu.transform.GetChild(0).gameObject, "RankMenu");
                break;
            case "RankHistory":
                setReturnMenu(historyMenu.transform.GetChild(0).gameObject, "History");
                break;
            case "SubmitMenu":
                setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                break;
            case "MyProfile":
            case "MyProfileMenu":
                setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                break;
            case "Suggestion":
            case "SuggestionMenu":
                setReturnMenu(mainMenu.transform.GetChild(0).gameObject, "MainMenu");
                break;
        }
    }

    /// <summary>
    /// Does not navigate; it only records where the next Back press leads.
    /// </summary>
    public void setReturnMenu(GameObject content, string menu)
    {
        backMenuContent = content;
        backMenu = menu;
    }
}
