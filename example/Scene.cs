// The host's part: the scene that the Unity scene file would hold. One object per menu with its
// component and its content as child 0, the objects and lists that the scripts' fields point at,
// and the inactive templates that the scripts clone.
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>Unloads any scene, then builds the app's scene; the first frame wakes it.</summary>
    public static void Build(string serviceURL, string webhookURL)
    {
        PlayerLoop.Clear();
        // The static instance outlives the cleared scene, so it is reset before the new manager is
        // made.
        MainUIManager.instance = null;

        MainUIManager manager = Obj("UIManager").AddComponent<MainUIManager>();
        Obj("RetrieveIFC").AddComponent<RetrieveIFC>();
        // The service address is set before the first frame, so the connector already has it when
        // the scene wakes.
        Obj("CloudConnector").AddComponent<CloudConnector>().webServiceURL = serviceURL;

        LoadingMenu loading = Obj("LoadingMenu").AddComponent<LoadingMenu>();
        loading.textLoading = Label("Text", loading.gameObject);

        manager.mainMenu = BuildMainMenu();
        // Child 0 of every menu is its Content object, because each Build method creates Content
        // first. The main menu's content is the only one built active, so it is the menu shown at
        // start.
        manager.currentMenuContent = manager.mainMenu.transform.GetChild(0).gameObject;
        manager.loadingMenu = loading;
        manager.defiMenu = BuildDefiMenu();
        manager.rankingMenu = BuildRankingMenu();
        manager.historyMenu = BuildHistoryMenu();
        manager.winnerMenu = BuildWinnerMenu();
        manager.profileMenu = BuildProfileMenu();
        manager.voteMenu = BuildVoteMenu(webhookURL);

        manager.submitMenu = Obj("SubmitMenu").AddComponent<SubmitMenu>();
        // Content is inactive. SubmitMenu/Content/Scroll can still be found by path, but Show
        // lists nothing under SubmitMenu until the content is turned on.
        GameObject scroll = Obj("Scroll", Obj("Content", manager.submitMenu.gameObject, false));
        manager.submitMenu.scroll = scroll.AddComponent<ScrollRect>();
        Label("Instructions", scroll, "Poste la photo de ton écran de score sur le canal de la ligue.");

        manager.backButton = Obj("BackButton").AddComponent<BackButtonManager>();
        // The field takes the button's GameObject, not its Button component.
        manager.backButton.backButton = Btn("Button", manager.backButton.gameObject, "Retour").gameObject;

        // The three fade objects are inactive roots, and as roots their localPosition is also
        // their position.
        manager.fade = Obj("Fade", null, false).transform;
        manager.startFade = Obj("FadeStart", null, false).transform;
        // FadeStart sits 1080 to the left of Fade's origin along x, and FadeEnd sits 1080 to the
        // right.
        manager.startFade.localPosition = new Vector3(-1080f, 0f, 0f);
        manager.endFade = Obj("FadeEnd", null, false).transform;
        manager.endFade.localPosition = new Vector3(1080f, 0f, 0f);
    }

    static MainMenu BuildMainMenu()
    {
        MainMenu main = Obj("MainMenu").AddComponent<MainMenu>();
        // Built active, unlike every other menu's Content.
        GameObject content = Obj("Content", main.gameObject);
        main.welcomeText = Label("Welcome", content);
        main.menu = Obj("Menu", content);
        // The challenge button carries three inactive state labels as its children, and all three
        // are stored in fields.
        GameObject challenge = Btn("Challenge", main.menu, "Défi du mois").gameObject;
        main.nouvDefi = Label("New", challenge, "Nouveau défi !", false).gameObject;
        main.challengeToDo = Label("ToDo", challenge, "À faire", false).gameObject;
        main.doneAllChallenge = Label("Done", challenge, "Tout est fait !", false).gameObject;
        // Each Loading label sits inside its own button, so the shared name never clashes, for
        // example MainMenu/Content/Menu/Ranking/Loading.
        main.myRankingMenu = Btn("Ranking", main.menu, "Classement du mois");
        main.particleRanking = Label("Loading", main.myRankingMenu.gameObject, "...", false).gameObject;
        // The Season and Submit buttons go into no field and are reached only by path.
        Btn("Season", main.menu, "Classement général");
        main.myProgressionMenu = Btn("Profile", main.menu, "Mon profil");
        main.particlePlayers = Label("Loading", main.myProgressionMenu.gameObject, "...", false).gameObject;
        main.suggestionMenu = Btn("Suggestions", main.menu, "Suggestions");
        main.particleSuggestions = Label("Loading", main.suggestionMenu.gameObject, "...", false).gameObject;
        main.notEnoughEntry = Label("NotEnough", main.suggestionMenu.gameObject, "Il manque des suggestions !", false).gameObject;
        Btn("Submit", main.menu, "Envoyer un score");
        GameObject soundButton = Btn("SoundButton", main.menu, "Son").gameObject;
        // Both labels of the sound button start active.
        main.graphicShutMusic = Label("Muted", soundButton, "Son coupé").gameObject;
        Label("Text", soundButton, "Son activé");
        main.menu2 = Obj("Menu2", content, false);

        main.sound = Obj("Music", main.gameObject);
        main.bigArrow = Obj("BigArrow", main.gameObject);
        // Whois, Quit and Menu2 start inactive. Show lists none of their children until they are
        // turned on, though Find still reaches them.
        main.whoisMenu = Obj("Whois", main.gameObject, false);
        Label("Prompt", main.whoisMenu, "Qui es-tu ?");
        // The name field goes into no field of MainMenu, and the type command reaches it as
        // MainMenu/Whois/Name.
        Obj("Name", main.whoisMenu).AddComponent<InputField>();
        main.error = Label("Error", main.whoisMenu, "Ce joueur n'est pas classé ce mois-ci.", false).gameObject;
        main.buttonOKProfile = Btn("OK", main.whoisMenu, "OK");
        // Built not interactable, so Show marks it (off).
        main.buttonOKProfile.interactable = false;
        Btn("Cancel", main.whoisMenu, "Annuler");
        main.quitMenu = Obj("Quit", main.gameObject, false);
        Label("Question", main.quitMenu, "Quitter l'application ?");
        Btn("Yes", main.quitMenu, "Oui");
        Btn("No", main.quitMenu, "Non");
        return main;
    }

    static DefiMenu BuildDefiMenu()
    {
        DefiMenu defi = Obj("DefiMenu").AddComponent<DefiMenu>();
        GameObject content = Obj("Content", defi.gameObject, false);
        defi.disclamer = Label("Days", content);
        defi.navigation = Obj("Navigation", content);
        defi.defiContent = Obj("Challenges", content);
        // The ScrollRect sits on Challenges itself, and the Slider inside it holds the slots.
        defi.scrollRect = defi.defiContent.AddComponent<ScrollRect>();
        defi.contentSlider = (RectTransform)Obj("Slider", defi.defiContent).transform;
        // Each pass adds one entry to each of the six lists in the order Speed, Stamina, Timing,
        // so index 0 of every list is the Speed slot. AddComponent gives public list fields an
        // empty list first, so these Adds need no setup here.
        foreach (string type in new[] { "Speed", "Stamina", "Timing" })
        {
            // The tab button and the slot share a name but not a parent:
            // DefiMenu/Content/Navigation/Speed and DefiMenu/Content/Challenges/Slider/Speed.
            Btn(type, defi.navigation, type);
            GameObject slot = Obj(type, defi.contentSlider.gameObject);
            defi.allBanners.Add(Obj("Banner", slot).AddComponent<RawImage>());
            defi.allTitle.Add(Label("Title", slot));
            defi.allSubtitles.Add(Label("Subtitle", slot));
            defi.allLevel.Add(Label("Level", slot));
            defi.allDone.Add(Label("Done", slot, "Fait !", false).gameObject);
            defi.allUndone.Add(Label("Undone", slot, "À faire").gameObject);
        }
        // The Rules button and the Rules label below are likewise told apart by their parents.
        Btn("Rules", defi.navigation, "Règles");
        defi.rules = Label("Rules", content, "Règles : un score par chanson et par difficulté, envoyé avant la fin du mois.", false).gameObject;
        defi.help = Label("Help", content, "Une coche marque chaque défi que tu as passé.", false).gameObject;
        Btn("OK", defi.help, "OK");
        return defi;
    }

    static RankingMenu BuildRankingMenu()
    {
        RankingMenu ranking = Obj("RankingMenu").AddComponent<RankingMenu>();
        GameObject content = Obj("Content", ranking.gameObject, false);
        ranking.title = Label("Title", content);
        ranking.navigation = Obj("Navigation", content);
        // Tabs gives back the four highlights, not the buttons.
        ranking.colorNavigation = Tabs(ranking.navigation);
        ranking.historyButton = Btn("History", content, "Historique").gameObject;
        ranking.disclamer = Label("Disclaimer", content, "Points de la saison").gameObject;
        ranking.catTitle = Label("CategoryHeader", content, "Speed Stamina Timing").gameObject;
        ranking.scoreTitle = Label("ScoreHeader", content, "Score").gameObject;
        ranking.pointTitle = Label("PointHeader", content, "Points").gameObject;
        ranking.scroll = Obj("Scroll", content).AddComponent<ScrollRect>();
        ranking.barRoot = Obj("Rows", ranking.scroll.gameObject).transform;
        // Three header rows, one per difficulty, built inactive with only a name label.
        ranking.labelDifficultySong = new RankingBar[3];
        for (int i = 0; i < 3; i++)
        {
            ranking.labelDifficultySong[i] = Obj("Difficulty" + (i + 1), ranking.barRoot.gameObject, false).AddComponent<RankingBar>();
            ranking.labelDifficultySong[i].nameText = Label("Name", ranking.labelDifficultySong[i].gameObject);
        }
        // Both row templates are inactive children of Content. Instantiate points a clone's
        // RankingBar fields at the clone's own labels, not at the template's.
        ranking.rankingBarBig = Row("RowBig", content);
        ranking.rankingBarNeutral = Row("Row", content);
        // Slots: first, second, third, the others, no score, the profile's own row.
        ranking.gradiant1 = new[] { new Color(1f, 0.85f, 0.2f), new Color(0.85f, 0.85f, 0.9f), new Color(0.8f, 0.5f, 0.2f), new Color(1f, 1f, 1f), new Color(0.5f, 0.5f, 0.5f), new Color(0.4f, 0.8f, 1f) };
        // All four arrays hold six colours in the same slot order, so one index picks a matching
        // set.
        ranking.gradiant2 = new[] { new Color(0.9f, 0.6f, 0f), new Color(0.6f, 0.6f, 0.7f), new Color(0.6f, 0.3f, 0.1f), new Color(0.8f, 0.8f, 0.8f), new Color(0.3f, 0.3f, 0.3f), new Color(0.2f, 0.5f, 1f) };
        ranking.shadow = new[] { new Color(0.3f, 0.2f, 0f), new Color(0.2f, 0.2f, 0.2f), new Color(0.2f, 0.1f, 0f), new Color(0f, 0f, 0f), new Color(0f, 0f, 0f), new Color(0f, 0.1f, 0.3f) };
        ranking.outline = new[] { new Color(0.5f, 0.3f, 0f), new Color(0.3f, 0.3f, 0.3f), new Color(0.3f, 0.15f, 0f), new Color(0.1f, 0.1f, 0.1f), new Color(0.1f, 0.1f, 0.1f), new Color(0f, 0.2f, 0.5f) };
        return ranking;
    }

    /// <summary>A ranking row template: rank, photo, name, category ranks, score.</summary>
    static GameObject Row(string name, GameObject parent)
    {
        GameObject row = Obj(name, parent, false);
        RankingBar bar = row.AddComponent<RankingBar>();
        // Rank, name and the three category ranks get the styled label, and the score value stays
        // plain.
        bar.rankText = StyledLabel("Rank", row);
        bar.photo = Obj("Photo", row).AddComponent<RawImage>();
        bar.nameText = StyledLabel("Name", row);
        bar.categorie = Obj("Categories", row);
        bar.rankSpText = StyledLabel("Speed", bar.categorie);
        bar.rankStText = StyledLabel("Stamina", bar.categorie);
        bar.rankTiText = StyledLabel("Timing", bar.categorie);
        bar.catscore = Obj("Score", row);
        bar.scoreText = Label("Value", bar.catscore);
        return row;
    }

    static HistoryMenu BuildHistoryMenu()
    {
        HistoryMenu history = Obj("HistoryMenu").AddComponent<HistoryMenu>();
        GameObject content = Obj("Content", history.gameObject, false);
        Label("Title", content, "Historique");
        history.root = Obj("Months", content).transform;
        // The month template sits beside Months rather than inside it, so it is never one of the
        // entries under root.
        history.historyLine = Obj("Month", content, false);
        Label("Label", history.historyLine);
        return history;
    }

    static WinnerMenu BuildWinnerMenu()
    {
        WinnerMenu winner = Obj("WinnerMenu").AddComponent<WinnerMenu>();
        winner.content = Obj("Content", winner.gameObject, false);
        Label("Title", winner.content, "Les gagnants du mois dernier");
        // Both arrays are fixed at three entries, and index i is the object named Place(i+1).
        winner.picto = new RawImage[3];
        winner.names = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject place = Obj("Place" + (i + 1), winner.content);
            winner.picto[i] = Obj("Avatar", place).AddComponent<RawImage>();
            winner.names[i] = Label("Name", place);
        }
        Btn("See", winner.content, "Voir le classement");
        Btn("Close", winner.content, "Fermer");
        return winner;
    }

    static ProfileMenu BuildProfileMenu()
    {
        ProfileMenu profile = Obj("ProfileMenu").AddComponent<ProfileMenu>();
        GameObject content = Obj("Content", profile.gameObject, false);
        // Only the name is kept, and Show prints picture default-avatar.png wherever this texture
        // is assigned. An avatar left empty prints picture none.
        profile.defaultAvatar = new Texture("default-avatar.png");
        profile.avatar = Obj("Avatar", content).AddComponent<RawImage>();
        profile.playername = Label("Name", content);
        profile.since = Label("Since", content);
        profile.location = Label("Location", content);
        profile.switchProfileButton = Btn("SwitchProfile", content, "Changer de profil").gameObject;
        GameObject rival = Obj("Rival", content);
        Label("Title", rival, "Meilleur rival");
        profile.rivalAvatar = Obj("Avatar", rival).AddComponent<RawImage>();
        profile.rivalName = Label("Name", rival);
        GameObject challenger = Obj("Challenger", content);
        Label("Title", challenger, "Meilleur challenger");
        profile.challengerAvatar = Obj("Avatar", challenger).AddComponent<RawImage>();
        profile.challengerName = Label("Name", challenger);
        profile.advices = Label("Goals", content);
        return profile;
    }

    static VoteMenu BuildVoteMenu(string webhookURL)
    {
        VoteMenu vote = Obj("VoteMenu").AddComponent<VoteMenu>();
        // Only the vote menu gets the webhook address.
        vote.webhookURL = webhookURL;
        GameObject content = Obj("Content", vote.gameObject, false);
        vote.colorNavigation = Tabs(Obj("Navigation", content));
        Btn("Propose", content, "Proposer une chanson");
        vote.scroll = Obj("Scroll", content).AddComponent<ScrollRect>();
        GameObject list = Obj("List", vote.scroll.gameObject);

        // The entry template is an inactive child of List itself.
        vote.model = Obj("Entry", list, false);
        SongEntry entry = vote.model.AddComponent<SongEntry>();
        entry.nameProposition = Label("Player", vote.model);
        entry.title = Label("Title", vote.model);
        entry.pack = Label("Pack", vote.model);
        entry.likes = Label("Likes", vote.model);
        GameObject levels = Obj("Levels", vote.model);
        foreach (string band in new[] { "Low", "Middle", "High" })
        {
            // SongLevel is a plain object made with new, not a component.
            SongLevel slot = new SongLevel();
            slot.obj = Obj(band, levels, false);
            slot.type = Label("Type", slot.obj);
            slot.level = Label("Level", slot.obj);
            entry.allLevels.Add(slot);
        }
        GameObject status = Obj("Status", vote.model);
        // The status labels are added in the order Ok, Pending, Refused, and all of them start
        // inactive.
        entry.status.Add(Label("Ok", status, "Validée", false).gameObject);
        entry.status.Add(Label("Pending", status, "En attente", false).gameObject);
        entry.status.Add(Label("Refused", status, "Refusée", false).gameObject);
        // Space is a child of List, placed after the template.
        vote.spaceElement = Obj("Space", list).transform;

        vote.popupReminder = Label("Reminder", content, "Vérifie que la chanson respecte les règles de sa catégorie.", false).gameObject;
        Btn("Continue", vote.popupReminder, "Continuer");
        vote.popupProposition = Obj("Proposition", content, false);
        vote.playerName = Obj("Player", vote.popupProposition).AddComponent<InputField>();
        vote.songName = Obj("Song", vote.popupProposition).AddComponent<InputField>();
        vote.packName = Obj("Pack", vote.popupProposition).AddComponent<InputField>();
        GameObject categories = Obj("Categories", vote.popupProposition);
        foreach (string type in new[] { "Speed", "Stamina", "Timing" })
            vote.categoryButtons.Add(Obj("Selected", Btn(type, categories, type).gameObject, false));
        GameObject difficulties = Obj("Levels", vote.popupProposition);
        // There are ten level buttons, Level10 to Level19, so difficultyButtons[level - 10] is a
        // level's highlight: Level13 is index 3.
        for (int level = 10; level < 20; level++)
            vote.difficultyButtons.Add(Obj("Selected", Btn("Level" + level, difficulties, level.ToString()).gameObject, false));
        vote.buttonProposition = Btn("Send", vote.popupProposition, "Proposer");
        return vote;
    }

    /// <summary>The tabs General, Speed, Stamina, Timing, each with its highlight.</summary>
    static GameObject[] Tabs(GameObject navigation)
    {
        // The highlight array follows this order, so index 0 is General's.
        string[] names = { "General", "Speed", "Stamina", "Timing" };
        GameObject[] highlights = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
            highlights[i] = Obj("Selected", Btn(names[i], navigation, names[i]).gameObject, false);
        return highlights;
    }

    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject obj = new GameObject(name);
        // Without a parent, the object stays a root.
        if (parent != null)
            obj.transform.SetParent(parent.transform);
        // Objects start active unless built with active set to false.
        obj.SetActive(active);
        return obj;
    }

    static Text Label(string name, GameObject parent, string text = "", bool active = true)
    {
        Text label = Obj(name, parent, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A text that RankingMenu styles by rank.</summary>
    static Text StyledLabel(string name, GameObject parent)
    {
        Text label = Label(name, parent);
        label.gameObject.AddComponent<Gradient>();
        label.gameObject.AddComponent<Shadow>();
        label.gameObject.AddComponent<Outline>();
        return label;
    }

    static Button Btn(string name, GameObject parent, string caption)
    {
        // The button shares its object with a Text that holds the caption. Show therefore prints
        // the caption, plus (off) when the button is not interactable.
        Button button = Label(name, parent, caption).gameObject.AddComponent<Button>();
        return button;
    }
}
