/*
 * Builds and manages a scrollable list of suggested songs for voting, plus a popup form for
 * proposing a new one. Each VoteSong from RetrieveIFC becomes a SongEntry row that is sorted by
 * status and likes, filtered by the selected tab and shown ten rows at a time, with Update adding
 * ten more when the list is scrolled near the bottom. A proposal sends a dictionary through
 * CloudConnector and posts a summary to a webhook, then waits for CloudConnector.lastResponseID to
 * change before adding the new row locally. currentMenu, categorySelected and difficultySelected
 * are shared state read by several methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class VoteMenu : MonoBehaviour {
	public GameObject model;
	public GameObject popupProposition;
	public GameObject popupReminder;
	public InputField playerName;
	public InputField songName;
	public InputField packName;
	public List<GameObject> categoryButtons;
	private int categorySelected;
	public List<GameObject> difficultyButtons;
	private int difficultySelected;
	/// <summary>
	/// One SongEntry per created row; sort reorders this list and then mirrors its order in the
	/// hierarchy.
	/// </summary>
	private List<SongEntry> allEntry = new List<SongEntry>();
	/// <summary>
	/// Rows that may be visible in the current tab; reset to 10 by a full sort and raised by 10 per
	/// paging step in Update.
	/// </summary>
	private int currentMaxCount = 10;
	public Button buttonProposition;
	public ScrollRect scroll;
	public Transform spaceElement;
	private bool needsScrolling;
	private float timeRefresh;
	/// <summary>
	/// -1 until initSuggestionMenu runs; afterwards 0 = general, 1 = speed, 2 = stamina, 3 =
	/// timing, which is also the index into colorNavigation.
	/// </summary>
	private int currentMenu = -1;
	private bool menuDisplayed;

	public string webhookURL = "https://hooks.slack.com/services/YOUR_WEBHOOK_ID/YOUR_WEBHOOK_KEY/YOUR_WEBHOOK_TOKEN";

	private GameObject currentColorButton;
	public GameObject[] colorNavigation;

	public void initSuggestionMenu() {
		foreach(VoteSong vsong in RetrieveIFC.instance.allVoteSong) {
			createVSong(vsong);
		}
		buttonProposition.interactable = false;
		popupProposition.SetActive(false);

		// Only the first call falls back to the general tab; later calls reopen whatever tab was
		// last shown.
		if(!isInit()) {
			currentMenu = 0;
		}
		goMenuCustom();
	}

	public void createVSong(VoteSong vsong) {
		// The model row acts as a template; clones share its parent and reset local position and
		// scale so the layout places them.
		GameObject song = Instantiate(model, model.transform.position, model.transform.rotation);

		song.transform.SetParent(model.transform.parent);
		song.transform.localPosition = Vector3.zero;
		song.transform.localScale = Vector3.one;

		SongEntry entry = song.GetComponent<SongEntry>();
		entry.nameProposition.text = vsong.nameProposition;
		entry.numberOfLike = vsong.vote;
		entry.title.text = vsong.song;
		entry.pack.text = vsong.pack;
		entry.master = this;

		// Levels below 12 use slot 0, 12 to 14 use slot 1, and 15 and up use slot 2; for example,
		// level 13 activates allLevels[1].
		int levelInd = 0;
		if(vsong.level >= 12 && vsong.level <= 14) {
			levelInd = 1;
		} else if(vsong.level >= 15) {
			levelInd = 2;
		}

		entry.typeString = vsong.type;
		entry.allLevels[levelInd].obj.SetActive(true);
		entry.allLevels[levelInd].type.text = vsong.type;
		entry.allLevels[levelInd].level.text = vsong.level.ToString();

		refreshLike(entry, vsong);

		entry.stringStatus = vsong.status.ToLower();
		// Status "ok" shows status[0], "nok" shows status[2], and anything else, such as
		// "pending", shows status[1], matching getOrderStatus.
		int index = 1;
		if(vsong.status.ToLower() == "ok") {
			index = 0;
		} else if(vsong.status.ToLower() == "nok") {
			index = 2;
		}
		entry.status[index].SetActive(true);

		allEntry.Add(entry);
	}

	public void refreshLike(SongEntry entry, VoteSong vsong) {
		if(vsong.vote <= 0) {
			entry.likes.text = string.Empty;
		} else if(vsong.vote == 1) {
			entry.likes.text = "Un joueur aime ce choix !";
		} else {
			entry.likes.text = vsong.vote + " joueurs aiment ce choix !";
		}
	}

	/// <summary>
	/// Sort key that lists "ok" first, then every other status, then "nok".
	/// </summary>
	public int getOrderStatus(string status) {
		if(status == "ok") {
			return 0;
		} else if(status == "nok") {
			return 2;
		}
		return 1;
	}

	/// <summary>
	/// With withoutResortLikes false, the list is reordered and reset to the top with a 10-row
	/// limit; paging passes true, so order and scroll position stay while maxcount grows.
	/// </summary>
	public void sort(int sorting, int maxcount = 10, bool withoutResortLikes = false) {
		if(!withoutResortLikes) {
			currentMaxCount = 10;
			scroll.verticalNormalizedPosition = 1;
			allEntry = allEntry.OrderBy(c => getOrderStatus(c.stringStatus.ToLower())).ThenByDescending(c => c.numberOfLike).ToList();
		}
		int count = 0;
		needsScrolling = false;
		timeRefresh = Time.time;
		switch(sorting) {
			case 0:
			foreach(SongEntry entry in allEntry) {
				entry.transform.SetAsLastSibling();
				entry.gameObject.SetActive(count < maxcount);
				count++;
			}
			break;
			case 1:
			foreach(SongEntry entry in allEntry) {
				entry.transform.SetAsLastSibling();
				// Only rows of the tab's type advance count, so maxcount limits visible rows of
				// that type, not positions in the whole list.
				entry.gameObject.SetActive(entry.typeString.ToLower() == "speed" && count < maxcount);
				if(entry.typeString.ToLower() == "speed") count++;
			}
			break;
			case 2:
			foreach(SongEntry entry in allEntry) {
				entry.transform.SetAsLastSibling();
				entry.gameObject.SetActive(entry.typeString.ToLower() == "stamina" && count < maxcount);
				if(entry.typeString.ToLower() == "stamina") count++;
			}
			break;
			case 3:
			foreach(SongEntry entry in allEntry) {
				entry.transform.SetAsLastSibling();
				entry.gameObject.SetActive(entry.typeString.ToLower() == "timing" && count < maxcount);
				if(entry.typeString.ToLower() == "timing") count++;
			}
			break;
		}
		// Each row was just moved to the end, so the spacer is moved after them to stay at the
		// bottom.
		spaceElement.SetAsLastSibling();
		// count holds the entries of the tab, so paging goes on while one of them lies past
		// maxcount.
		if(count > maxcount) {
			needsScrolling = true;
		}
	}

	public void chooseCategory(int cat) {
		// -1 means nothing chosen yet, as set by displayMenu, so there is no previous button to
		// hide.
		if(categorySelected != -1) {
			categoryButtons[categorySelected].SetActive(false);
		}
		categorySelected = cat;
		categoryButtons[categorySelected].SetActive(true);
	}

	public void chooseDifficulty(int dif) {
		if(difficultySelected != -1) {
			difficultyButtons[difficultySelected].SetActive(false);
		}
		difficultySelected = dif;
		difficultyButtons[difficultySelected].SetActive(true);
	}

	public void displayReminder() {
		popupReminder.SetActive(true);
		MainUIManager.instance.blockMainBack = true;
		menuDisplayed = true;
	}

	public void displayMenu() {
		popupProposition.SetActive(true);
		popupReminder.SetActive(false);

		if(!string.IsNullOrEmpty(MainUIManager.instance.savedProfile)) {
			playerName.text = MainUIManager.instance.savedProfile;
		}

		songName.text = string.Empty;
		packName.text = string.Empty;
		foreach(GameObject obj in categoryButtons) {
			obj.SetActive(false);
		}
		foreach(GameObject obj in difficultyButtons) {
			obj.SetActive(false);
		}
		// Update keeps the submit button disabled while either value is -1.
		categorySelected = -1;
		difficultySelected = -1;
	}

	/// <summary>
	/// lastResponseID is read before CreateProposalObject is called, so the coroutine waits for the
	/// response that follows this request.
	/// </summary>
	public void proposeSong() {
		StartCoroutine(startWaitForResponse(getNewVoteSong(), CloudConnector.lastResponseID));
		CloudConnector.CreateProposalObject(getDictionary(), "Suggestions");
		// The level shown is difficultySelected + 10, and category index 0 is Speed, 1 is Stamina
		// and any other value is Timing, as in getDictionary.
		StartCoroutine (postOnSlackCoroutine(webhookURL, "ITG French League", "*"+uppercaseFirst(playerName.text)+"* a proposé *"+ uppercaseFirst(songName.text) + "* (" + (difficultySelected+10) + ") dans la catégorie "+ (categorySelected==0 ? "Speed" : (categorySelected==1 ? "Stamina" : "Timing") )+ ".\n_Les administrateurs devront valider si cette chanson est conforme pour une éventuelle selection._", ":ifl:"));
		MainUIManager.instance.blockMainBack = false;
		menuDisplayed = false;
		popupProposition.SetActive(false);
	}

	/// <summary>
	/// Polls once per frame until the response ID changes, then adds the song to the shared list
	/// and redraws the current tab.
	/// </summary>
	private IEnumerator startWaitForResponse(VoteSong newvsong, int responseID) {
		while(CloudConnector.lastResponseID == responseID) {
			yield return 0;
		}
		RetrieveIFC.instance.allVoteSong.Add(newvsong);
		createVSong(newvsong);

		goMenuCustom();
	}

	public Dictionary<string, string> getDictionary() {
		Dictionary<string, string> newSong = new Dictionary<string, string>();
		newSong.Add("Player", playerName.text.ToLower());
		newSong.Add("Song", songName.text);
		newSong.Add("Pack", packName.text);
		newSong.Add("Type", categorySelected==0 ? "Speed" : (categorySelected==1 ? "Stamina" : "Timing") );
		newSong.Add("Level", (difficultySelected+10)+"");
		newSong.Add("Vote", "0");
		// Difficulty bands from getId, not a unique identifier for the song.
		newSong.Add("ID", getId()+"");
		newSong.Add("Status", "Pending");
		return newSong;
	}

	public VoteSong getNewVoteSong() {
		VoteSong newVoteSong = new VoteSong();
		newVoteSong.nameProposition = playerName.text.ToLower();
		newVoteSong.song = songName.text;
		newVoteSong.pack = packName.text;
		newVoteSong.type = categorySelected==0 ? "Speed" : (categorySelected==1 ? "Stamina" : "Timing");
		newVoteSong.level = difficultySelected+10;
		newVoteSong.vote = 0;
		newVoteSong.status = "Pending";
		return newVoteSong;
	}

	/// <summary>
	/// Maps category and level band to a group number, using bands that match createVSong; Speed
	/// with difficultySelected 3 (level 13) gives 2, any Timing level gives 7, and any other
	/// category gives -1.
	/// </summary>
	private int getId() {
		switch(categorySelected) {
			case 0:
			if(difficultySelected <= 1) {
				return 1;
			} else if(difficultySelected <= 4) {
				return 2;
			}
			return 3;
			case 1:
			if(difficultySelected <= 1) {
				return 4;
			} else if(difficultySelected <= 4) {
				return 5;
			}
			return 6;
			case 2:
			return 7;
		}
		return -1;
	}

	void Update() {
		// While the form or reminder is open, Escape or the shared back flag closes both popups
		// and gives back control to the main back handling.
		if(menuDisplayed) {
			if(Input.GetKeyDown(KeyCode.Escape) || MainUIManager.instance.fakeInputBack) {
				MainUIManager.instance.fakeInputBack = false;
				MainUIManager.instance.blockMainBack = false;
				menuDisplayed = false;
				popupProposition.SetActive(false);
				popupReminder.SetActive(false);
			}
			// The button becomes usable only when all three fields are filled and a category and
			// difficulty are chosen; the property is set only when it changes.
			if(!string.IsNullOrEmpty(playerName.text) && !string.IsNullOrEmpty(songName.text) && !string.IsNullOrEmpty(packName.text) && categorySelected != -1 && difficultySelected != -1) {
				if(!buttonProposition.interactable) buttonProposition.interactable = true;
			} else {
				if(buttonProposition.interactable) buttonProposition.interactable = false;
			}
		}

		// Pages in ten more rows once at least one second has passed since the last sort and the
		// view is within the bottom tenth.
		if(needsScrolling && Time.time > timeRefresh + 1 && scroll.verticalNormalizedPosition < 0.1f) {
			Debug.Log(scroll.verticalNormalizedPosition);
			currentMaxCount += 10;
			sort(currentMenu, currentMaxCount, true);
		}
	}

	/// <summary>
	/// Capitalizes the first character and lowercases the rest, so "hELLO" becomes "Hello".
	/// </summary>
	public string uppercaseFirst(string s) {
		return (s.Substring(0,1).ToUpper()) + s.Substring(1,s.Length-1).ToLower();
	}

	IEnumerator postOnSlackCoroutine(string slackURL, string username, string text, string icon) {
		WWWForm form = new WWWForm();
		// Each value is escaped so that quotes or newlines in player or song names keep the JSON
		// payload well-formed.
		form.AddField ("payload", "{\"channel\": \"#itgfrenchleague\", \"username\": \""+escapeJson(username)+"\", \"text\": \""+escapeJson(text)+"\", \"icon_emoji\": \""+escapeJson(icon)+"\"}");
		
		WWW www = new WWW(slackURL, form);
		yield return www;
		
		if(www.error != null) {
			Debug.Log("error ! " + www.error);
		} else {
			Debug.Log("success !");
		}
	}

	private static string escapeJson(string s) {
		if(s == null) return string.Empty;
		StringBuilder sb = new StringBuilder(s.Length);
		foreach(char c in s) {
			switch(c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
				if(c < 0x20) {
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				} else {
					sb.Append(c);
				}
				break;
			}
		}
		return sb.ToString();
	}

	public bool isInit() {
		return currentMenu >= 0;
	}

	public void goGeneral() {
		changeCurrentColor(0);
		sort(0);
		currentMenu = 0;
	}

	public void goSpeed() {
		changeCurrentColor(1);
		sort(1);
		currentMenu = 1;
	}

	public void goStamina() {
		changeCurrentColor(2);
		sort(2);
		currentMenu = 2;
	}

	public void goTiming() {
		changeCurrentColor(3);
		sort(3);
		currentMenu = 3;
	}

	/// <summary>
	/// Redraws the tab stored in currentMenu without changing it, resetting the scroll and the
	/// 10-row limit.
	/// </summary>
	public void goMenuCustom() {
		changeCurrentColor(currentMenu);
		sort(currentMenu);
	}

	public void changeCurrentColor(int colorButton) {
		// Only one highlight object is active at a time; the previous one is hidden before the new
		// index is shown.
		if(currentColorButton != null) {
			currentColorButton.SetActive(false);
		}
		currentColorButton = colorNavigation[colorButton];
		currentColorButton.SetActive(true);
	}
}

/// <summary>
/// Plain record of one suggestion, used both for loaded songs and for a new proposal built from the
/// form.
/// </summary>
public class VoteSong {
	public string nameProposition;
	public string song;
	public string pack;
	public string type;
	public int level;
	public int vote;
	public string status;
}
