/*
 * Fills a popup with the three best players of a historical ranking, using the avatars found for
 * them, and can jump to the rank history menu. popupActive records whether the popup is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class WinnerMenu : MonoBehaviour {
	public GameObject content;
	public RawImage[] picto;
	public Text[] names;
	public string historyDate;
	public bool popupActive;

	public void open() {
		popupActive = true;
		content.SetActive(true);
	}

	/// <summary>
	/// Sorts by ascending overallRank and fills three slots; missing places show "---". Avatars are
	/// matched by name ignoring case, and a slot keeps its previous texture when none is found.
	/// </summary>
	public void refreshWinners() {
		List<PlayerIFC> allWinners = new List<PlayerIFC>();
		allWinners.AddRange(RetrieveIFC.instance.historicalRanking);
		allWinners = allWinners.OrderBy(c => c.overallRank).ToList();

		int len = allWinners.Count;
		for(int i = 0; i < 3; i++) {
			if(len > i) {
				if(RetrieveIFC.instance.allPlayerProps != null) {
					PlayerDescIFC winnerProps = RetrieveIFC.instance.allPlayerProps.Find(c => c.name.ToLower().Equals(allWinners[i].name.ToLower()));
					if(winnerProps != null && winnerProps.avatar != null) {
						picto[i].texture = winnerProps.avatar;
					}
				}
				names[i].text = allWinners[i].name.ToLower();
			} else {
				names[i].text = "---";
			}
		}
	}

	/// <summary>
	/// Opens the history menu for historyDate, then hides this popup.
	/// </summary>
	public void seeHistory() {
		MainUIManager.instance.goToMenu("RankHistory", historyDate, false);
		close();
	}

	public void close() {
		popupActive = false;
		content.SetActive(false);
	}
}
