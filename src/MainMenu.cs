/*
 * Drives the main menu: it restores the sound setting from PlayerPrefs, sends each button to a
 * named menu through MainUIManager, and checks a typed profile name against the current ranking
 * before saving it. Saving a profile refreshes the challenge check marks and the main menu mark,
 * while cancelling forgets the profile. Escape toggles the quit dialog only when no back menu is
 * set.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public GameObject menu;
    public GameObject nouvDefi;
    public GameObject challengeToDo;
    public GameObject doneAllChallenge;
    public GameObject bigArrow;

    public GameObject menu2;
    public GameObject quitMenu;
    public GameObject whoisMenu;

    public Button myRankingMenu;
    public GameObject particleRanking;

    public Button myProgressionMenu;
    public GameObject particlePlayers;

    public Button suggestionMenu;
    public GameObject particleSuggestions;

    public GameObject notEnoughEntry;

    public GameObject error;
    public Button buttonOKProfile;

    public GameObject sound;
    public GameObject graphicShutMusic;

    public Text welcomeText;

    void Start()
    {
        nouvDefi.SetActive(false);
        menu.SetActive(false);
        bigArrow.SetActive(true);

        // The stored value is 1 for sound on and 0 for off; on the first run it is created as 1.
        if (PlayerPrefs.HasKey("soundOn"))
        {
            bool currentSoundStatus = PlayerPrefs.GetInt("soundOn") == 1;
            sound.SetActive(currentSoundStatus);
            graphicShutMusic.SetActive(!currentSoundStatus);
            // The label beside the mute graphic is shown only while sound is on; the first-run
            // branch and toggleSound leave it unchanged.
            graphicShutMusic.transform.parent.FindChild("Text").gameObject.SetActive(currentSoundStatus);
        }
        else
        {
            PlayerPrefs.SetInt("soundOn", 1);
            sound.SetActive(true);
            graphicShutMusic.SetActive(false);
        }
    }

    public void toggleSound()
    {
        bool currentSoundStatus = PlayerPrefs.GetInt("soundOn") == 1;
        currentSoundStatus = !currentSoundStatus;
        sound.SetActive(currentSoundStatus);
        graphicShutMusic.SetActive(!currentSoundStatus);
        PlayerPrefs.SetInt("soundOn", !currentSoundStatus ? 0 : 1);
    }

    public void goDefi()
    {
        MainUIManager.instance.goToMenu("Defi", string.Empty, true);
    }

    public void goRankMonth()
    {
        MainUIManager.instance.goToMenu("RankMonth", string.Empty, true);
    }

    public void goRankGeneral()
    {
        MainUIManager.instance.goToMenu("RankGeneral", string.Empty, true);
    }

    public void goProfil()
    {
        MainUIManager.instance.goToMenu("MyProfile", string.Empty, true);
    }

    public void goVoteMenu()
    {
        MainUIManager.instance.goToMenu("Suggestion", string.Empty, true);
    }

    public void goPostScore()
    {
        MainUIManager.instance.goToMenu("SubmitMenu", string.Empty, true);
    }

    public void onSumbit(string text)
    {
        // Names are compared trimmed and lowercased, so a typed name with different case or
        // surrounding spaces still enables OK; a name with no match disables OK and shows the
        // error.
        if (RetrieveIFC.instance.currentRanking.Find((PlayerIFC c) => c.name.ToLower().Equals(text.ToLower().Trim())) != null)
        {
            buttonOKProfile.interactable = true;
            error.SetActive(false);
        }
        else
        {
            buttonOKProfile.interactable = false;
            error.SetActive(true);
        }
    }

    public void okProfile(GameObject textField)
    {
        // The name is stored lowercased and trimmed, the same form onSumbit compared it in.
        PlayerPrefs.SetString("profilename", textField.GetComponent<InputField>().text.ToLower().Trim());
        MainUIManager.instance.savedProfile = PlayerPrefs.GetString("profilename");
        // Both refreshes run after savedProfile is set, because they look the player up by it.
        MainUIManager.instance.defiMenu.refreshPlayerCheckMark();
        MainUIManager.instance.checkForMarkMainMenu();
    }

    public void cancelProfile()
    {
        PlayerPrefs.DeleteKey("profilename");
        MainUIManager.instance.savedProfile = string.Empty;
    }

    void Update()
    {
        // Escape opens the quit dialog only when no back menu is set, and a second press closes it
        // again.
        if (string.IsNullOrEmpty(MainUIManager.instance.backMenu) && Input.GetKeyDown(KeyCode.Escape))
        {
            if (quitMenu.activeInHierarchy)
            {
                quitMenu.SetActive(false);
            }
            else
            {
                quitMenu.SetActive(true);
            }
        }
    }

    public void quit()
    {
        Application.Quit();
    }

    public void back()
    {
        quitMenu.SetActive(false);
    }
}
