/*
 * Fills a Unity UI profile panel from the shared RetrieveIFC data. initProfileMenu stores the
 * shown name in currentProfileDisplayed, sets the avatar and text fields, then calls
 * calcBestRival, calcBestChallenger and calcPrediction, which all read that field, so it must be
 * set first. The rival and the challenger are found by sorting every ranked player three ways on
 * their rank history (average, sum and median, each leaving out the newest entry) and adding up
 * each player's signed place offset from the shown player. calcPrediction builds up to three
 * goals, one each for Timing, Stamina and Speed songs, from currentRanking. It orders them by an
 * effort figure and writes them to advices with colors.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ProfileMenu : MonoBehaviour
{
	/// <summary>
	/// Name of the profile on screen; the calc methods compare it against lowercased ranking names.
	/// </summary>
	public string currentProfileDisplayed;
	public GameObject switchProfileButton;
	public RawImage avatar;
	public Texture defaultAvatar;
	public Text playername;
	public Text since;
	public Text location;
	public RawImage rivalAvatar;
	public Text rivalName;
	public RawImage challengerAvatar;
	public Text challengerName;
	public Text advices;

	/// <summary>
	/// myMenu turns the switch-profile button on only when true. The allPlayerProps lookup matches
	/// names without regard to case.
	/// </summary>
	public void initProfileMenu(string player, bool myMenu = false)
	{
		currentProfileDisplayed = player;

		PlayerDescIFC playerProps = RetrieveIFC.instance.allPlayerProps.Find(c => c.name.ToLower().Equals(player.ToLower()));

		// A profile with no avatar shows defaultAvatar, and an empty since or location shows
		// "????".
		if (playerProps.avatar != null)
		{
			avatar.texture = playerProps.avatar;
		}
		else {
			avatar.texture = defaultAvatar;
		}
		
		playername.text = playerProps.name;
		since.text = !string.IsNullOrEmpty(playerProps.since) ? playerProps.since : "????";
		location.text = !string.IsNullOrEmpty(playerProps.location) ? playerProps.location : "????";

		switchProfileButton.SetActive(myMenu);

		calcBestRival();
		calcBestChallenger();
		calcPrediction();
	}

	/// <summary>
	/// Offsets are i - myPlace in each ascending sort, so a player sorted before the shown one gets
	/// a negative value. For example, places 2, 3 and 2 against the shown player's 4, 4 and 3 add
	/// up to -2 - 1 - 1 = -4.
	/// </summary>
	public void calcBestRival() {
		
		List<int> ranking = RetrieveIFC.instance.overallRanking.Find(c => c.name.ToLower().Equals(currentProfileDisplayed)).historyOverallRank;
		
		// An empty history for the shown player leaves the rival fields as they were.
		if (ranking.Count <= 0) {
			return;
		}

		int myPlace = 0;
		Dictionary<string, int> rivalRankOffset = new Dictionary<string, int>();
		List<PlayerIFC> listPlayer = new List<PlayerIFC>();
		listPlayer.AddRange(RetrieveIFC.instance.overallRanking);

		listPlayer = listPlayer.OrderBy(c=> calcAverage(c.historyOverallRank)).ToList();
		myPlace = 0;
		// myPlace counts the entries before the match; with no match it ends equal to
		// listPlayer.Count, and no one is skipped below.
		for (int i = 0; i < listPlayer.Count; i++) {
			if (listPlayer[i].name.ToLower().Equals(currentProfileDisplayed)) {
				break;
			}
			myPlace++;
		}
		// The first pass creates each key with = under the name as stored. The later passes use +=
		// and need those keys to exist already.
		for (int i = 0; i < listPlayer.Count; i++) {
			if (i != myPlace) {
				rivalRankOffset[listPlayer[i].name] = (i - myPlace);
			}
		}

		listPlayer = listPlayer.OrderBy(c=> calcSum(c.historyOverallRank)).ToList();
		myPlace = 0;
		for (int i = 0; i < listPlayer.Count; i++) {
			if (listPlayer[i].name.ToLower().Equals(currentProfileDisplayed)) {
				break;
			}
			myPlace++;
		}
		for (int i = 0; i < listPlayer.Count; i++) {
			if (i != myPlace) {
				rivalRankOffset[listPlayer[i].name] += (i - myPlace);
			}
		}

		listPlayer = listPlayer.OrderBy(c=> calcMedian(c.historyOverallRank)).ToList();
		myPlace = 0;
		for (int i = 0; i < listPlayer.Count; i++) {
			if (listPlayer[i].name.ToLower().Equals(currentProfileDisplayed)) {
				break;
			}
			myPlace++;
		}
		for (int i = 0; i < listPlayer.Count; i++) {
			if (i != myPlace) {
				rivalRankOffset[listPlayer[i].name] += (i - myPlace);
			}
		}

		// Keeps totals of zero or below and takes the largest, the player closest on the before
		// side. A total of exactly 0 still counts as a rival.
		rivalRankOffset = rivalRankOffset.Where(c=>c.Value <= 0).OrderByDescending(c=>c.Value).ToDictionary(k => k.Key,v => v.Value);
		if (rivalRankOffset.Count > 0) {
			rivalName.text = rivalRankOffset.ElementAt(0).Key;

			if (RetrieveIFC.instance.allPlayerProps != null) {
				PlayerDescIFC findPlayerProps = RetrieveIFC.instance.allPlayerProps.Find(c=>c.name.ToLower() == rivalName.text.ToLower());

				// With no props or no avatar for the rival, rivalAvatar keeps its previous
				// texture.
				if (findPlayerProps != null && findPlayerProps.avatar != null) {
					rivalAvatar.texture = findPlayerProps.avatar;
				}
			}
		}
		else {
			rivalAvatar.texture = defaultAvatar;
			rivalName.text = "---";
		}
		
	}

	/// <summary>
	/// Uses the same three sorts as calcBestRival. It keeps only strictly positive totals and takes
	/// the smallest, the nearest player placed after the shown one.
	/// </summary>
	public void calcBestChallenger() {
		
		List<int> ranking = RetrieveIFC.instance.overallRanking.Find(c => c.name.ToLower().Equals(currentProfileDisplayed)).historyOverallRank;
		
		if (ranking.Count <= 0) {
			return;
		}

		int myPlace = 0;
		Dictionary<string, int> challengerRankOffset = new Dictionary<string, int>();
		List<PlayerIFC> listPlayer = new List<PlayerIFC>();
		listPlayer.AddRange(RetrieveIFC.instance.overallRanking);

		listPlayer = listPlayer.OrderBy(c=> calcAverage(c.historyOverallRank)).ToList();
		myPlace = 0;
		for (int i = 0; i < listPlayer.Count; i++) {
			if (listPlayer[i].name.ToLower().Equals(currentProfileDisplayed)) {
				break;
			}
			myPlace++;
		}
		for (int i = 0; i < listPlayer.Count; i++) {
			if (i != myPlace) {
				challengerRankOffset[listPlayer[i].name] = (i - myPlace);
			}
		}

		listPlayer = listPlayer.OrderBy(c=> calcSum(c.historyOverallRank)).ToList();
		myPlace = 0;
		for (int i = 0; i < listPlayer.Count; i++) {
			if (listPlayer[i].name.ToLower().Equals(currentProfileDisplayed)) {
				break;
			}
			myPlace++;
		}
		for (int i = 0; i < listPlayer.Count; i++) {
			if (i != myPlace) {
				challengerRankOffset[listPlayer[i].name] += (i - myPlace);
			}
		}

		listPlayer = listPlayer.OrderBy(c=> calcMedian(c.historyOverallRank)).ToList();
		myPlace = 0;
		for (int i = 0; i < listPlayer.Count; i++) {
			if (listPlayer[i].name.ToLower().Equals(currentProfileDisplayed)) {
				break;
			}
			myPlace++;
		}
		for (int i = 0; i < listPlayer.Count; i++) {
			if (i != myPlace) {
				challengerRankOffset[listPlayer[i].name] += (i - myPlace);
			}
		}

		// Because 0 goes to the rival side, a player can never be both rival and challenger.
		challengerRankOffset = challengerRankOffset.Where(c=>c.Value > 0).OrderBy(c=>c.Value).ToDictionary(k => k.Key,v => v.Value);
		if (challengerRankOffset.Count > 0) {
			challengerName.text = challengerRankOffset.ElementAt(0).Key;
			
			if (RetrieveIFC.instance.allPlayerProps != null) {
				PlayerDescIFC findPlayerProps = RetrieveIFC.instance.allPlayerProps.Find(c=>c.name.ToLower() == challengerName.text.ToLower());

				if (findPlayerProps != null && findPlayerProps.avatar != null) {
					challengerAvatar.texture = findPlayerProps.avatar;
				}
			}
		}
		else {
			challengerAvatar.texture = defaultAvatar;
			challengerName.text = "---";
		}
	}

	/// <summary>
	/// Scores here are fractions that the messages show times 100 as percentages. If the shown
	/// player is missing from currentRanking, the method returns and advices is left unchanged.
	/// </summary>
	public void calcPrediction()
	{
		
		PlayerIFC myPlayerLocal = RetrieveIFC.instance.currentRanking.Find(c => c.name.ToLower().Equals(currentProfileDisplayed));
		if (myPlayerLocal == null) {
			return;
		}

		// Timing uses the first Timing entry whatever its difficulty.
		float scoreOnTiming = myPlayerLocal.songScores.Find(c => c.songType == "Timing").songScore;
		
		List<SongScoreIFC> scoreOnStaminas = myPlayerLocal.songScores.FindAll(c => c.songType == "Stamina" && c.songScore > 0f);
		// For Stamina, and for Speed below, only the highest difficulty with a positive score
		// counts. A score of -1 with difficulty 0 means there is none.
		float scoreOnStamina = scoreOnStaminas.Count <= 0 ? -1f : scoreOnStaminas.OrderByDescending(c => c.difficulty).First().songScore ;
		int difficultyStamina = scoreOnStaminas.Count <= 0 ? 0 : scoreOnStaminas.OrderByDescending(c => c.difficulty).First().difficulty ;
		
		List<SongScoreIFC> scoreOnSpeeds = myPlayerLocal.songScores.FindAll(c => c.songType == "Speed" && c.songScore > 0f);
		float scoreOnSpeed = scoreOnSpeeds.Count <= 0 ? -1f : scoreOnSpeeds.OrderByDescending(c => c.difficulty).First().songScore ;
		int difficultySpeed = scoreOnSpeeds.Count <= 0 ? 0 : scoreOnSpeeds.OrderByDescending(c => c.difficulty).First().difficulty ;


		// tacheCount holds the effort for each song type and tacheDec its message. A type gets an
		// entry in both or in neither.
		Dictionary<string, int> tacheCount = new Dictionary<string, int>();
		Dictionary<string, string> tacheDec = new Dictionary<string, string>();
		string songLibTiming = myPlayerLocal.songScores.Find(c => c.songType == "Timing").songName;

		//TIMING
		if (scoreOnTiming <= 0f) {
			// A zero Timing score gives the goal of passing the song, with effort 0, so it sorts
			// first.
			tacheDec["Timing"] = "Passer \"" + songLibTiming + "\".";
			tacheCount["Timing"] = 0 ;
		}
		else {
			//Next player
			List<PlayerIFC> playersTiming = RetrieveIFC.instance.currentRanking.FindAll( c => c.songScores.Exists(d=> d.songType == "Timing" && d.songScore > scoreOnTiming));
			// Of the players scoring above, the lowest one is the next to beat. The message shows
			// the gap in percentage points.
			if (playersTiming.Count > 0) {
				PlayerIFC adv = playersTiming.OrderBy(c=>c.songScores.Find(d => d.songType == "Timing").songScore).First();
				float advScore = adv.songScores.Find(d => d.songType == "Timing").songScore;
				tacheDec["Timing"] = "Battre <color=#FFFF00>" + uppercaseFirst(adv.name) + "</color>\n" +
																"en faisant <color=#66FF33>+" + ((advScore - scoreOnTiming)*100f).ToString("0.00") + "%</color> sur\n" +
																"\""+songLibTiming+"\".";
				tacheCount["Timing"] = calcDifficultyDiff(scoreOnTiming, adv.songScores.Find(d => d.songType == "Timing").songScore);
			}
			else {
				//Behind player
				playersTiming = RetrieveIFC.instance.currentRanking.FindAll( c => c.songScores.Exists(d=> d.songType == "Timing" && d.songScore < scoreOnTiming && d.songScore > 0f));
				// With nobody above, the closest positive score below is the one to stay ahead of.
				// Its effort is a fixed one-point gap priced at the player's own score level. With
				// nobody below either, Timing gets no goal.
				if (playersTiming.Count > 0) {
					PlayerIFC adv = playersTiming.OrderByDescending(c=>c.songScores.Find(d => d.songType == "Timing").songScore).First();
					float advScore = adv.songScores.Find(d => d.songType == "Timing").songScore;
					tacheDec["Timing"] =  "Distancer <color=#FFFF00>" + uppercaseFirst(adv.name) + "</color>\n" +
																"sur \""+songLibTiming+"\"\n"+
																"qui est à <color=#FF2200>" + ((scoreOnTiming - advScore)*100f).ToString("0.00") + "%</color> derrière.";
					tacheCount["Timing"] = calcDifficultyDiff(scoreOnTiming - 0.01f, scoreOnTiming);
				}
			}
		}


		//STAMINA
		string songLibStamina = myPlayerLocal.songScores.Find(c => c.songType == "Stamina" && c.difficulty == Mathf.Clamp(difficultyStamina, 1, 3)).songName;

		// The song name uses the difficulty clamped to 1..3, so with no Stamina score (difficulty
		// 0) the level-1 song is named.
		if (scoreOnStamina < 0f) {
			tacheDec["Stamina"] = "Passer \"" + songLibStamina + "\".";
			tacheCount["Stamina"] = 0 ;
		}
		else {
			//Next player
			List<PlayerIFC> players = RetrieveIFC.instance.currentRanking.FindAll( c => c.songScores.Exists(d=> d.songType == "Stamina" && d.songScore > scoreOnStamina && d.difficulty == difficultyStamina));
			// Rivals are compared only at the same difficulty as the player's best Stamina score.
			if (players.Count > 0) {
				PlayerIFC adv = players.OrderBy(c=>c.songScores.Find(d => d.songType == "Stamina" && d.difficulty == difficultyStamina).songScore).First();
				float advScore = adv.songScores.Find(d => d.songType == "Stamina" && d.difficulty == difficultyStamina).songScore;
				tacheDec["Stamina"] = "Battre <color=#FFFF00>" + uppercaseFirst(adv.name) + "</color>\n" +
																"en faisant <color=#66FF33>+" + ((advScore - scoreOnStamina)*100f).ToString("0.00") + "%</color> sur\n" +
																"\""+songLibStamina+"\".";
				tacheCount["Stamina"] = calcDifficultyDiff(scoreOnStamina, adv.songScores.Find(d => d.songType == "Stamina" && d.difficulty == difficultyStamina).songScore);
			}
			//Next diff level
			else if ((scoreOnStamina * 100f) > 94f && difficultyStamina < 3) {
				// With nobody above, a score over 94% below difficulty 3 gives the goal of passing
				// the next level's song, with a flat effort of 100.
				tacheDec["Stamina"] = "Passer \"" + myPlayerLocal.songScores.Find(c => c.songType == "Stamina" && c.difficulty == difficultyStamina + 1).songName + "\".";
				tacheCount["Stamina"] = 100;
			}
			else {
				//Behind player
				players = RetrieveIFC.instance.currentRanking.FindAll( c => c.songScores.Exists(d=> d.songType == "Stamina" && d.songScore < scoreOnStamina && d.songScore > 0f && d.difficulty == difficultyStamina));
				if (players.Count > 0) {
					PlayerIFC adv = players.OrderByDescending(c=>c.songScores.Find(d => d.songType == "Stamina" && d.difficulty == difficultyStamina).songScore).First();
					float advScore = adv.songScores.Find(d => d.songType == "Stamina" && d.difficulty == difficultyStamina).songScore;
					tacheDec["Stamina"] =  "Distancer <color=#FFFF00>" + uppercaseFirst(adv.name) + "</color>\n" +
																"sur \""+songLibStamina+"\"\n"+
																"qui est à <color=#FF2200>" + ((scoreOnStamina - advScore)*100f).ToString("0.00") + "%</color> derrière.";
					// Staying ahead on Stamina or Speed is priced as a half-point gap instead of
					// Timing's full point.
					tacheCount["Stamina"] = calcDifficultyDiff(scoreOnStamina - 0.005f, scoreOnStamina);
				}
			}
		}


		//SPEED
		string songLibSpeed = myPlayerLocal.songScores.Find(c => c.songType == "Speed" && c.difficulty == Mathf.Clamp(difficultySpeed, 1, 3)).songName;
		// Speed follows the Stamina rules, but it moves up a level above 90% instead of 94%.
		if (scoreOnSpeed < 0f) {
			tacheDec["Speed"] = "Passer \"" + songLibSpeed + "\".";
			tacheCount["Speed"] = 0 ;
		}
		else {
			//Next player
			List<PlayerIFC> players = RetrieveIFC.instance.currentRanking.FindAll( c => c.songScores.Exists(d=> d.songType == "Speed" && d.songScore > scoreOnSpeed && d.difficulty == difficultySpeed));
			if (players.Count > 0) {
				PlayerIFC adv = players.OrderBy(c=>c.songScores.Find(d => d.songType == "Speed" && d.difficulty == difficultySpeed).songScore).First();
				float advScore = adv.songScores.Find(d => d.songType == "Speed" && d.difficulty == difficultySpeed).songScore;
				tacheDec["Speed"] = "Battre <color=#FFFF00>" + uppercaseFirst(adv.name) + "</color>\n" +
																"en faisant <color=#66FF33>+" + ((advScore - scoreOnSpeed)*100f).ToString("0.00") + "%</color> sur\n" +
																"\""+songLibSpeed+"\".";
				tacheCount["Speed"] = calcDifficultyDiff(scoreOnSpeed, adv.songScores.Find(d => d.songType == "Speed" && d.difficulty == difficultySpeed).songScore);
			}
			//Next diff level
			else if ((scoreOnSpeed * 100f) > 90f && difficultySpeed < 3) {
				tacheDec["Speed"] = "Passer \"" + myPlayerLocal.songScores.Find(c => c.songType == "Speed" && c.difficulty == difficultySpeed + 1).songName + "\".";
				tacheCount["Speed"] = 100;
			}
			else {
				//Behind player
				players = RetrieveIFC.instance.currentRanking.FindAll( c => c.songScores.Exists(d=> d.songType == "Speed" && d.songScore < scoreOnSpeed && d.songScore > 0f && d.difficulty == difficultySpeed));
				if (players.Count > 0) {
					PlayerIFC adv = players.OrderByDescending(c=>c.songScores.Find(d => d.songType == "Speed" && d.difficulty == difficultySpeed).songScore).First();
					float advScore = adv.songScores.Find(d => d.songType == "Speed" && d.difficulty == difficultySpeed).songScore;
					tacheDec["Speed"] =  "Distancer <color=#FFFF00>" + uppercaseFirst(adv.name) + "</color>\n" +
																"sur \""+songLibSpeed+"\"\n"+
																"qui est à <color=#FF2200>" + ((scoreOnSpeed - advScore)*100f).ToString("0.00") + "%</color> derrière.";
					tacheCount["Speed"] = calcDifficultyDiff(scoreOnSpeed - 0.005f, scoreOnSpeed);
				}
			}
		}

		// Ascending effort makes the cheapest goal Objectif 1. OrderBy is stable, so ties keep the
		// order Timing, Stamina, Speed.
		tacheCount = tacheCount.OrderBy(c=>c.Value).ToDictionary(k => k.Key,v => v.Value);

		advices.text = string.Empty;
		for (int i = 0; i < tacheCount.Count; i++) {
			// The goal's place (1-based) picks its color from getColorImportance. tacheDec is read
			// by the same key.
			advices.text += "<color=#"+getColorImportance(i+1)+">Objectif "+(i+1)+" : "+ tacheDec[tacheCount.ElementAt(i).Key] +"</color>\n\n";
		}
	}
	
	/// <summary>
	/// Places 1 to 3 each get their own color, and any other value falls through to the default
	/// label, the same as 1.
	/// </summary>
	public string getColorImportance(int imp)
	{
		switch(imp) {
			default:
			case 1: return "FFBB22";
			case 2: return "FFDD66";
			case 3: return "FFEEAA";
		}
	}

	/// <summary>
	/// Turns a score gap into an effort figure, weighted higher as the target score nears 100%.
	/// When scoreAdv is below scorePlayer, the result is negative.
	/// </summary>
	public int calcDifficultyDiff(float scorePlayer, float scoreAdv) {
		float multiplierIfHigh = 1;
		// The multiplier tiers are tested against scoreAdv as a fraction. Any value below 0.8 (80%)
		// keeps the multiplier at 1.
		if (scoreAdv >= 0.99f) {
			multiplierIfHigh = 100f;
		} else if (scoreAdv >= 0.98f) {
			multiplierIfHigh = 80f;
		} else if (scoreAdv >= 0.96f) {
			multiplierIfHigh = 50f;
		} else if (scoreAdv >= 0.94f) {
			multiplierIfHigh = 20f;
		} else if (scoreAdv >= 0.9f) {
			multiplierIfHigh = 10f;
		} else if (scoreAdv >= 0.8f) {
			multiplierIfHigh = 5f;
		}

		// Both scores are scaled to percentage points before the multiplier applies. For example,
		// player 0.90 and rival 0.92 with multiplier 10 give (int)(10 * (92 - 90)) = 20.
		return (int) (multiplierIfHigh *(scoreAdv*100f - scorePlayer*100f));
	}

	/// <summary>
	/// The first sort key in the rival and challenger searches. Lower averages sort first.
	/// </summary>
	public float calcAverage(List<int> listAverage)
	{
        float score = .0f;
		// The loop stops before the last entry, so the newest history value is left out of the
		// sum and of the divisor. For example, [2, 4, 9] gives (2 + 4) / 2 = 3.
		for (int i = 0; i < listAverage.Count - 1; i++)
		{
			score += listAverage[i];
		}
		return score / (listAverage.Count - 1);
	}

	/// <summary>
	/// Also skips the newest entry, so [2, 4, 9] gives 6. Unlike the average, it grows with history
	/// length, so longer histories sort later.
	/// </summary>
	public int calcSum(List<int> listAverage)
	{
        int score = 0;
		for (int i = 0; i < listAverage.Count - 1; i++)
		{
			score += listAverage[i];
		}
		return score;
	}

	
	/// <summary>
	/// Takes the median of all entries but the newest. For an even count it takes the upper middle:
	/// [5, 1, 3, 7, 9] drops 9, sorts to [1, 3, 5, 7] and returns index 2, which is 5.
	/// </summary>
	public int calcMedian(List<int> listAverage) {
		// With no entry left once the last is dropped, the median is 0, as calcSum's sum is.
		if (listAverage.Count <= 1) {
			return 0;
		}
		List<int> pureList = new List<int>();
		pureList.AddRange(listAverage);
		pureList.RemoveAt(listAverage.Count - 1);
		pureList = pureList.OrderBy(c=>c).ToList();
		return pureList[pureList.Count / 2];
	}

	public void changeProfile() {
		// Leaves this panel for MainMenu through the shared MainUIManager instance.
		MainUIManager.instance.goToMenu("MainMenu", string.Empty, true);
	}

	public string uppercaseFirst(string s)
	{
		// Capitalizes only the first character and keeps the rest as given, so "ann" becomes
		// "Ann".
		return s.Substring(0, 1).ToUpper() + s.Substring(1, s.Length - 1);
	}

	void Update()
	{
	}

}
