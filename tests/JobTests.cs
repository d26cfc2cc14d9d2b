/*
 * Drives the whole app through the League helper, one test per job, in the order a player would
 * act. Each test sets saved prefs or replaces a data table before Start, lets the data load, then
 * presses buttons by object path and method name and reads back what the scene shows. Checks go
 * both through object paths in the scene and through fields of the MainUIManager singleton, so
 * renaming a scene object, a handler or a menu name breaks them. Every test opens its own League
 * in a using block, so no state is meant to carry from one test to the next.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of the app, each through the scene as a player drives it.</summary>
public class JobTests
{
    /// <summary>
    /// The name is saved before Start, so the welcome line carries it from the first frame, while
    /// the menu and its three buttons stay off until the data has loaded.
    /// </summary>
    [Fact]
    public void StartShowsLoadingThenMainMenuAndTurnsButtonsOnAsDataArrives()
    {
        using League app = new League();
        PlayerPrefs.SetString("profilename", "bob");
        app.Start();
        app.Frames(1);
        Assert.True(app.Shown("LoadingMenu"));
        Assert.Equal("Chargement des données...", app.Text("LoadingMenu/Text"));
        Assert.Equal("Welcome back,\nbob !", app.Text("MainMenu/Content/Welcome"));
        Assert.False(app.Shown("MainMenu/Content/Menu"));
        Assert.False(MainUIManager.instance.mainMenu.myRankingMenu.interactable);

        // Loaded is the point where the data has arrived; a frame earlier the menu was hidden, so
        // every check below depends on it.
        app.Loaded();
        Assert.True(app.Shown("MainMenu/Content/Menu"));
        Assert.True(MainUIManager.instance.mainMenu.myRankingMenu.interactable);
        Assert.True(MainUIManager.instance.mainMenu.myProgressionMenu.interactable);
        Assert.True(MainUIManager.instance.mainMenu.suggestionMenu.interactable);
        // bob has no Timing score: the challenge is still to do. Only three bands have an "ok" suggestion.
        Assert.True(app.Shown("MainMenu/Content/Menu/Challenge/ToDo"));
        Assert.False(app.Shown("MainMenu/Content/Menu/Challenge/Done"));
        Assert.True(app.Shown("MainMenu/Content/Menu/Suggestions/NotEnough"));
        // With a name already saved, the who-is prompt does not open.
        Assert.False(app.Shown("MainMenu/Whois"));
    }

    [Fact]
    public void FirstStartAsksWhoIsRefusesAnUnrankedNameAndKeepsARankedOne()
    {
        using League app = new League();
        app.Start();
        app.Loaded();
        // With no saved profile name, the who-is prompt opens once the data has loaded.
        Assert.True(app.Shown("MainMenu/Whois"));
        Button ok = MainUIManager.instance.mainMenu.buttonOKProfile;

        // The submit handler gets the typed name as its argument; zed is not among the ranked
        // players, so the error shows and OK stays off.
        app.Click("MainMenu", "onSumbit", "zed");
        Assert.True(app.Shown("MainMenu/Whois/Error"));
        Assert.False(ok.interactable);

        // The name is typed with spaces around it and passed the same way to the handler; the
        // check still accepts it, so spaces do not make a name unknown.
        Host.Execute("type MainMenu/Whois/Name  Ann ");
        app.Click("MainMenu", "onSumbit", " Ann ");
        Assert.False(app.Shown("MainMenu/Whois/Error"));
        Assert.True(ok.interactable);
        // OK reads the name field, which holds " Ann ", and saves "ann": trimmed and lower-cased.
        // Since ann has a Timing score, the challenge turns to done.
        app.Click("MainMenu", "okProfile", "MainMenu/Whois/Name");
        Assert.Equal("ann", MainUIManager.instance.savedProfile);
        Assert.True(app.Shown("MainMenu/Content/Menu/Challenge/Done"));

        // Restart keeps the saved name, so the player is greeted by it and the prompt stays
        // closed.
        app.Restart();
        Assert.Equal("Welcome back,\nann !", app.Text("MainMenu/Content/Welcome"));
        Assert.Equal("ann", MainUIManager.instance.savedProfile);
        Assert.False(app.Shown("MainMenu/Whois"));

        // Cancel on the profile leaves an empty saved name, and the welcome line then drops the
        // name part.
        app.Click("MainMenu", "cancelProfile");
        app.Restart();
        Assert.Equal("Welcome back !", app.Text("MainMenu/Content/Welcome"));
        Assert.Equal("", MainUIManager.instance.savedProfile);
        // The prompt shows on the first start only; "my profile" asks again.
        Assert.False(app.Shown("MainMenu/Whois"));
        // With no saved name, goProfil opens the prompt on the main menu instead of a profile
        // menu; compare the leader test, where a saved name opens MyProfileMenu.
        app.Click("MainMenu", "goProfil");
        Assert.True(app.Shown("MainMenu/Whois"));
        Assert.Equal("MainMenu", MainUIManager.instance.currentMenu);
    }

    [Fact]
    public void SoundOffIsKeptAtTheNextStart()
    {
        using League app = new League();
        app.Start();
        app.Loaded();
        // The music object is shown while sound is on; toggleSound hides it and shows the muted
        // mark on the sound button.
        Assert.True(app.Shown("MainMenu/Music"));
        app.Click("MainMenu", "toggleSound");
        Assert.False(app.Shown("MainMenu/Music"));
        Assert.True(app.Shown("MainMenu/Content/Menu/SoundButton/Muted"));

        // The sound choice survives Restart, and the button's label text stays hidden behind the
        // muted mark.
        app.Restart();
        Assert.False(app.Shown("MainMenu/Music"));
        Assert.True(app.Shown("MainMenu/Content/Menu/SoundButton/Muted"));
        Assert.False(app.Shown("MainMenu/Content/Menu/SoundButton/Text"));
    }

    [Fact]
    public void ChallengeShowsTheSongsDoneMarksHelpAndRules()
    {
        using League app = new League();
        PlayerPrefs.SetString("profilename", "bob");
        // The Songs table is replaced before Start with one Speed song at level 13 and one Timing
        // and one Stamina song at level 12, all by Sam in pack P1; the challenge cards take their
        // title, subtitle and level from these rows.
        app.Table("Songs", new[] { new { songName = "Fast One", songType = "Speed", stepartist = "Sam", pack = "P1", level = "13", bannerURI = "" } }
            .Concat(new[] { "Timing", "Stamina" }.Select(t => new { songName = t + " One", songType = t, stepartist = "Sam", pack = "P1", level = "12", bannerURI = "" })));
        app.Start();
        app.Loaded();
        app.Click("MainMenu", "goDefi");
        Assert.Equal("DefiMenu", MainUIManager.instance.currentMenu);
        // The days line is matched by pattern because the count depends on the current date.
        Assert.Matches("^Il reste [0-9]+ jours$", app.Text("DefiMenu/Content/Days"));
        Assert.Equal("Fast One", app.Text("DefiMenu/Content/Challenges/Slider/Speed/Title"));
        Assert.Equal("Stepartist : Sam - Pack : P1", app.Text("DefiMenu/Content/Challenges/Slider/Speed/Subtitle"));
        Assert.Equal("13", app.Text("DefiMenu/Content/Challenges/Slider/Speed/Level"));
        Assert.Equal("Timing One", app.Text("DefiMenu/Content/Challenges/Slider/Timing/Title"));
        // With bob saved, Stamina shows done and Timing undone, so the marks follow the saved
        // player's scores per category.
        Assert.True(app.Shown("DefiMenu/Content/Challenges/Slider/Stamina/Done"));
        Assert.True(app.Shown("DefiMenu/Content/Challenges/Slider/Timing/Undone"));
        Assert.True(app.Shown("DefiMenu/Content/Help"));

        // goTiming scrolls the card list to the bottom, a vertical normalized position of 0.
        app.Click("DefiMenu", "goTiming");
        Assert.Equal(0f, MainUIManager.instance.defiMenu.scrollRect.verticalNormalizedPosition);
        app.Click("DefiMenu", "goRules");
        Assert.True(app.Shown("DefiMenu/Content/Rules"));
        Assert.False(app.Shown("DefiMenu/Content/Navigation"));
        // Back with the rules open closes only the rules and brings the navigation back, staying
        // on the challenge menu.
        app.Click("BackButton", "back");
        Assert.False(app.Shown("DefiMenu/Content/Rules"));
        Assert.True(app.Shown("DefiMenu/Content/Navigation"));
        Assert.Equal("DefiMenu", MainUIManager.instance.currentMenu);

        // The help shows once per device.
        app.Escape();
        app.Click("DefiMenu/Content/Help", "SetActive", "false");
        app.Click("MainMenu", "goDefi");
        Assert.False(app.Shown("DefiMenu/Content/Help"));
    }

    [Fact]
    public void ChallengeWithNoSongsSaysItIsOver()
    {
        using League app = new League();
        // With an empty Songs table, the days line turns into the end message and the Speed card
        // title is empty instead of failing.
        app.Table("Songs", new object[0]);
        app.Start();
        app.Loaded();
        app.Click("MainMenu", "goDefi");
        Assert.Equal("Le défi est terminé !", app.Text("DefiMenu/Content/Days"));
        Assert.Equal("", app.Text("DefiMenu/Content/Challenges/Slider/Speed/Title"));
    }

    [Fact]
    public void MonthRankingListsRowsInRankOrderWithCategoriesTabsAndAvatars()
    {
        using League app = new League();
        // With cid saved, the month ranking is opened; the rows come out in rank order as ann,
        // bob, cid, dan.
        PlayerPrefs.SetString("profilename", "cid");
        app.Start();
        app.Loaded();
        app.Click("MainMenu", "goRankMonth");
        Assert.Equal("Classement du mois", app.Text("RankingMenu/Content/Title"));
        // eve has no score: she is left out.
        Assert.Equal(new[] { "ann", "bob", "cid", "dan" }, app.Rows());
        // Here the first three rows are clones of the RowBig prefab and the fourth of Row.
        Assert.Equal(new[] { "RowBig(Clone)", "RowBig(Clone)", "RowBig(Clone)", "Row(Clone)" }, MainUIManager.instance.rankingMenu.lineAdded.Select(b => b.gameObject.name));
        Assert.Equal(new[] { "ann.png", "bob.png", "cid.png", "dan.png" }, app.Rows("Photo"));
        // bob's row shows 2 as his Speed rank and ? for Timing, where he has no score; he is also
        // left out of the Timing tab below.
        RankingBar bob = MainUIManager.instance.rankingMenu.lineAdded[1];
        Assert.Equal("2", bob.rankSpText.text);
        Assert.Equal("?", bob.rankTiText.text);
        RankingMenu menu = MainUIManager.instance.rankingMenu;
        // The test pins the exact gradiant1 entries used: index 4 for the unknown Timing rank, 1
        // for bob's name and 5 for the third row's name.
        Assert.Equal(menu.gradiant1[4], bob.rankTiText.GetComponent<Gradient>().StartColor);
        Assert.Equal(menu.gradiant1[1], bob.nameText.GetComponent<Gradient>().StartColor);
        Assert.Equal(menu.gradiant1[5], menu.lineAdded[2].nameText.GetComponent<Gradient>().StartColor);

        app.Click("RankingMenu", "goSpeed");
        Assert.Equal("Classement Speed du mois", app.Text("RankingMenu/Content/Title"));
        Assert.Equal(new[] { "ann", "bob", "cid", "dan" }, app.Rows());
        // Scores print with two decimals and a percent sign, and rows keep the rank order rather
        // than sorting by this score: cid's 92.00% sits below bob's 90.00%.
        Assert.Equal(new[] { "91.00%", "90.00%", "92.00%", "85.00%" }, app.Rows("Score/Value"));
        Assert.Equal("Speed C :", app.Text("RankingMenu/Content/Scroll/Rows/Difficulty3/Name"));
        Assert.Equal("Speed A :", app.Text("RankingMenu/Content/Scroll/Rows/Difficulty1/Name"));
        Assert.True(app.Shown("RankingMenu/Content/Scroll/Rows/Difficulty2"));

        app.Click("RankingMenu", "goTiming");
        // bob drops out because he has no Timing score.
        Assert.Equal(new[] { "ann", "cid", "dan" }, app.Rows());
    }

    [Fact]
    public void AvatarsFillRowsShownBeforeThePlayersArrive()
    {
        using League app = new League();
        app.Start();
        // Waiting only for the score part builds rows before the players have loaded, so the first
        // row's photo is still null.
        app.Until(() => RetrieveIFC.instance.isPartReady(SongOrScore.Score));
        MainUIManager.instance.rankingMenu.goGeneral();
        Assert.Null(MainUIManager.instance.rankingMenu.lineAdded[0].photo.texture);
        // Loaded fills in the photo of a row built earlier, so avatars reach rows already on
        // screen and not only rows built afterwards.
        app.Loaded();
        Assert.Equal("ann.png", MainUIManager.instance.rankingMenu.lineAdded[0].photo.texture.name);
    }

    [Fact]
    public void SeasonRankingShowsPoints()
    {
        using League app = new League();
        app.Start();
        app.Loaded();
        app.Click("MainMenu", "goRankGeneral");
        Assert.Equal("Classement général : saison 1", app.Text("RankingMenu/Content/Title"));
        // The season ranking lists all five players, eve included, with whole-number points, and
        // hides the navigation bar.
        Assert.Equal(new[] { "ann", "bob", "cid", "dan", "eve" }, app.Rows());
        Assert.Equal(new[] { "30", "20", "15", "8", "2" }, app.Rows("Score/Value"));
        Assert.False(app.Shown("RankingMenu/Content/Navigation"));
    }

    [Fact]
    public void PastMonthIsFetchedBehindTheLoadingScreenAndBackWalksUp()
    {
        using League app = new League();
        app.Start();
        app.Loaded();
        app.Click("MainMenu", "goRankMonth");
        app.Click("RankingMenu", "goHistory");
        Transform months = Host.Find("HistoryMenu/Content/Months").transform;
        // The month list starts at the month before the current one and ends at 09/2016 in its
        // last child.
        Assert.Equal(League.Month(-1), months.GetChild(0).GetChild(0).GetComponent<Text>().text);
        Assert.Equal("09/2016", months.GetChild(months.childCount - 1).GetChild(0).GetComponent<Text>().text);

        // This presses the first Month clone's label, which is last month; the fetch runs behind
        // the loading menu, which shows the history text.
        Host.Click("HistoryMenu", "goToHistory", "HistoryMenu/Content/Months/Month(Clone)/Label");
        app.Until(() => app.Shown("LoadingMenu"));
        Assert.Equal("Récupération de l'historique...", app.Text("LoadingMenu/Text"));
        app.Until(() => !app.Shown("LoadingMenu"));
        app.Frames(20);
        Assert.Equal("Classement du " + League.Month(-1), app.Text("RankingMenu/Content/Title"));
        // The past month has its own order, cid first, unlike the current month, so the fetched
        // data is what fills the rows.
        Assert.Equal(new[] { "cid", "ann", "bob", "dan" }, app.Rows());
        app.Click("RankingMenu", "goStamina");
        // A category tab within a past month keeps that month in its title.
        Assert.Equal("Classement Stamina du " + League.Month(-1), app.Text("RankingMenu/Content/Title"));

        // A second press while the menus switch is not taken.
        Input.Press(KeyCode.Escape);
        app.Frames(2);
        // Back then walks up one level per Escape: History, then the current month's RankMenu,
        // then MainMenu.
        app.Escape();
        Assert.Equal("History", MainUIManager.instance.currentMenu);
        Assert.False(app.Shown("RankingMenu/Content"));
        app.Escape();
        Assert.Equal("RankMenu", MainUIManager.instance.currentMenu);
        Assert.Equal("Classement du mois", app.Text("RankingMenu/Content/Title"));
        app.Escape();
        Assert.Equal("MainMenu", MainUIManager.instance.currentMenu);
        // On the main menu the back button is hidden and the quit prompt is not yet shown.
        Assert.False(app.Shown("BackButton/Button"));
        Assert.False(app.Shown("MainMenu/Quit"));
        // The first Escape on the main menu only opens the quit prompt; quit then sets
        // Application.quitRequested.
        app.Escape();
        Assert.True(app.Shown("MainMenu/Quit"));
        app.Click("MainMenu", "quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void NewMonthShowsLastMonthsWinnersAndOpensTheirRanking()
    {
        using League app = new League();
        // A lastMonthVisit of last month makes this start the first of a new month: the winners
        // menu opens once data has loaded and the current month is stored back.
        PlayerPrefs.SetString("lastMonthVisit", League.Month(-1));
        app.Start();
        app.Loaded();
        app.Until(() => app.Shown("WinnerMenu/Content"));
        Assert.True(app.Shown("MainMenu/Content/Menu/Challenge/New"));
        // The winners follow last month's order seen in the history test: cid first, ann second,
        // bob third.
        Assert.Equal("cid", app.Text("WinnerMenu/Content/Place1/Name"));
        Assert.Equal("bob", app.Text("WinnerMenu/Content/Place3/Name"));
        Assert.Equal("ann.png", app.Picture("WinnerMenu/Content/Place2/Avatar"));
        Assert.Equal(League.Month(0), PlayerPrefs.GetString("lastMonthVisit"));

        // seeHistory closes the winners and opens last month's ranking, and Escape from there
        // returns to the main menu, not to the history list.
        app.Click("WinnerMenu", "seeHistory");
        Assert.False(app.Shown("WinnerMenu/Content"));
        Assert.Equal("Classement du " + League.Month(-1), app.Text("RankingMenu/Content/Title"));
        app.Escape();
        Assert.Equal("MainMenu", MainUIManager.instance.currentMenu);
    }

    [Fact]
    public void ProfileShowsRivalChallengerAndGoals()
    {
        using League app = new League();
        // Players new to the season have one past month, or none.
        app.Table("Ranking", new[] { League.Season("ann", 1, 30, 1, 1, 1), League.Season("bob", 2, 20, 2, 3, 2), League.Season("cid", 3, 15, 3, 2, 3), League.Season("dan", 4, 8, 4), League.Season("eve", 5, 2) });
        app.Start();
        app.Loaded();
        app.Click("MainMenu", "goRankMonth");
        // The #2 suffix picks the second RowBig clone, which is bob's row.
        app.Click("RankingMenu/Content/Scroll/Rows/RowBig(Clone)#2", "goProfile");
        Assert.Equal("ProfileMenu", MainUIManager.instance.currentMenu);
        Assert.Equal("bob", app.Text("ProfileMenu/Content/Name"));
        Assert.Equal("bob.png", app.Picture("ProfileMenu/Content/Avatar"));
        // In this data ann is ranked just above bob and shows as his rival, while cid, just below
        // him, shows as his challenger.
        Assert.Equal("ann", app.Text("ProfileMenu/Content/Rival/Name"));
        Assert.Equal("ann.png", app.Picture("ProfileMenu/Content/Rival/Avatar"));
        Assert.Equal("cid", app.Text("ProfileMenu/Content/Challenger/Name"));
        string goals = app.Text("ProfileMenu/Content/Goals");
        // Goal 1 is set in #FFBB22 and asks to pass Timing A, the category where bob has no score.
        Assert.StartsWith("<color=#FFBB22>Objectif 1 : Passer \"Timing A\".</color>", goals);
        // 2% more at 95% is harder than 3% more at 93%.
        Assert.Contains("Objectif 2 : Battre <color=#FFFF00>Ann</color>\nen faisant <color=#66FF33>+3.00%</color> sur\n\"Speed B\"", goals);
        Assert.Contains("Objectif 3 : Battre <color=#FFFF00>Ann</color>\nen faisant <color=#66FF33>+2.00%</color> sur\n\"Stamina B\"", goals);
        // The rival's name is capitalised inside the goals, while the Name fields keep the stored
        // lower case; SwitchProfile stays off on another player's profile.
        Assert.False(app.Shown("ProfileMenu/Content/SwitchProfile"));
        // Escape from a profile returns to the ranking it was opened from.
        app.Escape();
        Assert.Equal("RankMenu", MainUIManager.instance.currentMenu);
    }

    [Fact]
    public void MyProfileAsLeaderHasNoRivalAndAGoalToStayAhead()
    {
        using League app = new League();
        PlayerPrefs.SetString("profilename", "ann");
        app.Start();
        app.Loaded();
        // With ann saved, goProfil opens MyProfileMenu, which reuses the ProfileMenu objects.
        app.Click("MainMenu", "goProfil");
        Assert.Equal("MyProfileMenu", MainUIManager.instance.currentMenu);
        // As leader, ann has no rival: the name reads --- and the avatar falls back to
        // default-avatar.png.
        Assert.Equal("---", app.Text("ProfileMenu/Content/Rival/Name"));
        Assert.Equal("default-avatar.png", app.Picture("ProfileMenu/Content/Rival/Avatar"));
        Assert.Equal("bob", app.Text("ProfileMenu/Content/Challenger/Name"));
        // Nobody is ahead, nor behind on her hardest Speed and Stamina songs.
        Assert.Equal("<color=#FFBB22>Objectif 1 : Distancer <color=#FFFF00>Cid</color>\nsur \"Timing A\"\nqui est à <color=#FF2200>2.00%</color> derrière.</color>\n\n",
            app.Text("ProfileMenu/Content/Goals"));
        // On the player's own profile SwitchProfile is shown, and changeProfile leads back to the
        // main menu.
        Assert.True(app.Shown("ProfileMenu/Content/SwitchProfile"));
        app.Click("ProfileMenu", "changeProfile");
        Assert.Equal("MainMenu", MainUIManager.instance.currentMenu);
    }

    [Fact]
    public void PastMonthMissingFromTheServiceShowsAnEmptyRanking()
    {
        using League app = new League();
        app.Start();
        app.Loaded();
        app.Click("MainMenu", "goRankMonth");
        app.Click("RankingMenu", "goHistory");
        // The third Month clone is League.Month(-3); the service has no data for it, so the
        // ranking opens with that month's title and no rows.
        Host.Click("HistoryMenu", "goToHistory", "HistoryMenu/Content/Months/Month(Clone)#3/Label");
        app.Until(() => RetrieveIFC.instance.historyRetrieved && !app.Shown("LoadingMenu"));
        app.Frames(20);
        Assert.Equal("Classement du " + League.Month(-3), app.Text("RankingMenu/Content/Title"));
        Assert.Empty(app.Rows());
    }

    [Fact]
    public void SuggestionsAreSortedPagedAndAProposalIsSavedListedAndPosted()
    {
        using League app = new League();
        // With dan saved, the suggestion list opens on its first page of ten entries, in the order
        // checked below.
        PlayerPrefs.SetString("profilename", "dan");
        app.Start();
        app.Loaded();
        app.Click("MainMenu", "goVoteMenu");
        VoteMenu vote = MainUIManager.instance.voteMenu;
        Transform list = vote.model.transform.parent;
        // Only active children that carry a SongEntry count, so entries not shown yet, and any
        // inactive one such as a hidden model, stay out.
        string[] Shown() => Host.Children(list).Where(t => t.gameObject.activeSelf && t.GetComponent<SongEntry>() != null)
            .Select(t => t.GetComponent<SongEntry>().title.text).ToArray();
        Assert.Equal(new[] { "Song8", "Song4", "Song0", "Song11", "Song10", "Song7", "Song6", "Song3", "Song2", "Song9" }, Shown());
        Assert.Equal("8 joueurs aiment ce choix !", list.GetChild(1).GetComponent<SongEntry>().likes.text);

        // Scrolling near the bottom and waiting 70 frames loads the rest: 12 entries, every
        // suggestion in the table.
        Host.Execute("scroll VoteMenu/Content/Scroll 0.05");
        app.Frames(70);
        Assert.Equal(12, Shown().Length);
        // The Speed tab narrows the list to four of them.
        app.Click("VoteMenu", "goSpeed");
        Assert.Equal(new[] { "Song0", "Song6", "Song3", "Song9" }, Shown());

        // Back closes the popups and stays in the list.
        app.Click("VoteMenu", "displayReminder");
        app.Escape();
        Assert.False(app.Shown("VoteMenu/Content/Reminder"));
        Assert.Equal("SuggestionMenu", MainUIManager.instance.currentMenu);

        // In the proposal form the player field is filled with the saved name; category 1 and
        // difficulty 3 give the Stamina type and level 13 in the saved row below.
        app.Click("VoteMenu", "displayReminder");
        app.Click("VoteMenu", "displayMenu");
        Assert.Equal("dan", vote.playerName.text);
        Host.Execute("type VoteMenu/Content/Proposition/Pack My Pack");
        app.Click("VoteMenu", "chooseCategory", "1");
        app.Click("VoteMenu", "chooseDifficulty", "3");
        // Submit stays off until a song name is typed and a frame has passed, so the check runs on
        // a frame and not when the field changes.
        Assert.False(vote.buttonProposition.interactable);
        Host.Execute("type VoteMenu/Content/Proposition/Song new song");
        app.Frames(1);
        Assert.True(vote.buttonProposition.interactable);

        app.Click("VoteMenu", "proposeSong");
        // Waits for both the saved suggestion, 13 in all, and the message sent to Slack.
        app.Until(() => RetrieveIFC.instance.allVoteSong.Count == 13 && app.slack.ToString().Length > 0);
        app.Frames(1);
        // The row written to the Suggestions table holds the typed fields, the chosen type and
        // level, zero votes and a Pending status.
        Assert.Contains("\"Player\":\"dan\",\"Song\":\"new song\",\"Pack\":\"My Pack\",\"Type\":\"Stamina\",\"Level\":\"13\",\"Vote\":\"0\",\"ID\":\"5\",\"Status\":\"Pending\"", File.ReadAllText(app.TableFile("Suggestions")));
        // A tab counts its own entries only: Song1, thirteenth of all, is shown.
        app.Click("VoteMenu", "goStamina");
        // The new song sits fourth in the Stamina tab, ahead of Song1.
        Assert.Equal(new[] { "Song4", "Song10", "Song7", "new song", "Song1" }, Shown());
        // The message capitalises the player and the song name and puts the level in brackets.
        Assert.Contains("*Dan* a proposé *New song* (13) dans la catégorie Stamina.", app.slack.ToString());
        Assert.False(app.Shown("VoteMenu/Content/Proposition"));
    }

    [Fact]
    public void SubmitMenuOpensAndCloses()
    {
        using League app = new League();
        app.Start();
        app.Loaded();
        app.Click("MainMenu", "goPostScore");
        // The submit menu opens with the back button shown and its activeMenu flag set; back
        // clears both and shows the main menu again.
        Assert.True(app.Shown("SubmitMenu/Content"));
        Assert.True(MainUIManager.instance.submitMenu.activeMenu);
        Assert.True(app.Shown("BackButton/Button"));
        app.Click("BackButton", "back");
        Assert.False(app.Shown("SubmitMenu/Content"));
        Assert.False(MainUIManager.instance.submitMenu.activeMenu);
        Assert.True(app.Shown("MainMenu/Content/Menu"));
    }
}
