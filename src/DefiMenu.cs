/*
 * Fills three challenge slots from the song list, ordered Speed, Stamina and Timing, downloads
 * their banners and marks each slot done or undone for the saved profile. Start runs as a
 * coroutine that waits frame by frame until songs, and then scores, are ready. Opening the rules
 * panel sets the shared blockMainBack flag; while it is set, Update waits for Escape or the back
 * button's fake-back flag, clears both flags and returns to the challenge view. The scroll
 * shortcuts jump the list to fixed normalized positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class DefiMenu : MonoBehaviour
{
    public Text disclamer;

    public List<RawImage> allBanners;
    public List<Text> allTitle;
    public List<Text> allSubtitles;
    public List<Text> allLevel;
    public List<GameObject> allDone;
    public List<GameObject> allUndone;

    public GameObject help;

    public ScrollRect scrollRect;
    public RectTransform contentSlider;

    public GameObject navigation;
    public GameObject defiContent;
    public GameObject rules;

    /// <summary>
    /// Fills the three challenge slots once the songs are ready, then waits for the scores before
    /// setting the check marks.
    /// </summary>
    IEnumerator Start()
    {
        while (!RetrieveIFC.instance.isPartReady(SongOrScore.Songs))
            yield return 0;

        // Slot index shared by all the lists below; slot 0 gets the first Speed song, and
        // refreshPlayerCheckMark reads the done and undone marks in the same 0, 1, 2 order.
        int index = 0;
        {
            List<SongIFC> orderedSongs = new List<SongIFC>();
            orderedSongs.AddRange(RetrieveIFC.instance.allCurrentSongs.FindAll((SongIFC c) => c.songType == "Speed"));
            orderedSongs.AddRange(RetrieveIFC.instance.allCurrentSongs.FindAll((SongIFC c) => c.songType == "Stamina"));
            orderedSongs.AddRange(RetrieveIFC.instance.allCurrentSongs.FindAll((SongIFC c) => c.songType == "Timing"));

            foreach(SongIFC song in orderedSongs)
            {
                // The banner download is skipped for a null or empty URI, and that slot's image is
                // left as it was.
                if (!string.IsNullOrEmpty(song.bannerURI))
                    StartCoroutine(downloadBanner(allBanners[index], song.bannerURI));
                allTitle[index].text = song.songName;
                allSubtitles[index].text = "Stepartist : " + song.stepartist + " - Pack : " + song.pack;
                allLevel[index].text = song.level;
                index++;
            }

            // The check marks need the ranking, so they also wait until the scores are ready.
            while (!RetrieveIFC.instance.isPartReady(SongOrScore.Score))
                yield return 0;
        }

        refreshPlayerCheckMark();
    }

    public void refreshPlayerCheckMark()
    {
        // The saved profile name is matched without regard to case; if no player matches, the
        // marks are left as they are.
        PlayerIFC foundPlayer = RetrieveIFC.instance.currentRanking.Find((PlayerIFC c) => c.name.ToLower().Equals(MainUIManager.instance.savedProfile.ToLower()));
        if(foundPlayer != null)
        {
            // A type counts as done when the player has any score above zero for it, so a score of
            // exactly zero leaves the slot undone.
            if (foundPlayer.songScores.Find((SongScoreIFC c) => c.songType == "Speed" && c.songScore > 0f) != null)
            {
                allDone[0].SetActive(true);
                allUndone[0].SetActive(false);
            }
            else
            {
                allDone[0].SetActive(false);
                allUndone[0].SetActive(true);
            }
            if (foundPlayer.songScores.Find((SongScoreIFC c) => c.songType == "Stamina" && c.songScore > 0f) != null)
            {
                allDone[1].SetActive(true);
                allUndone[1].SetActive(false);
            }
            else
            {
                allDone[1].SetActive(false);
                allUndone[1].SetActive(true);
            }
            if (foundPlayer.songScores.Find((SongScoreIFC c) => c.songType == "Timing" && c.songScore > 0f) != null)
            {
                allDone[2].SetActive(true);
                allUndone[2].SetActive(false);
            }
            else
            {
                allDone[2].SetActive(false);
                allUndone[2].SetActive(true);
            }
        }
    }

    public void showHelp()
    {
        PlayerIFC foundPlayer = RetrieveIFC.instance.currentRanking.Find((PlayerIFC c) => c.name.ToLower().Equals(MainUIManager.instance.savedProfile.ToLower()));
        // The help panel appears at most once per device, because the key is stored before the
        // panel is shown, and only for a profile found in the ranking.
        if (foundPlayer != null && !PlayerPrefs.HasKey("checkedTuto"))
        {
            PlayerPrefs.SetInt("checkedTuto", 1);
            help.SetActive(true);
        }
    }

    IEnumerator downloadBanner(RawImage image, string url)
    {
        WWW www = new WWW(url);
        yield return www;

        // If the download fails, the image keeps its previous texture.
        if (www.error == null)
        {
            image.texture = www.texture;
        }
    }

    public void goSpeed()
    {
        scrollRect.verticalNormalizedPosition = 0.92251f;
    }

    public void goStamina()
    {
        scrollRect.verticalNormalizedPosition = 0.4591f;
    }

    public void goTiming()
    {
        // Zero is the bottom of the vertical scroll range.
        scrollRect.verticalNormalizedPosition = 0.0f;
    }

    public void goRules()
    {
        MainUIManager.instance.blockMainBack = true;
        navigation.SetActive(false);
        defiContent.SetActive(false);
        rules.SetActive(true);
    }

    void Update()
    {
        if (MainUIManager.instance.blockMainBack)
        {
            // Clearing fakeInputBack here consumes the back button press, so it does not fire
            // again on the next frame.
            if (Input.GetKeyDown(KeyCode.Escape) || MainUIManager.instance.fakeInputBack)
            {
                MainUIManager.instance.fakeInputBack = false;
                MainUIManager.instance.blockMainBack = false;
                goDefi();
            }
        }
    }

    public void goDefi()
    {
        navigation.SetActive(true);
        defiContent.SetActive(true);
        rules.SetActive(false);
    }
}
