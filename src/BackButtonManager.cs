/*
 * Shows or hides a back button object, and when pressed raises the shared fake-back flag that the
 * challenge menu treats as an Escape press.
 */
using UnityEngine;
using UnityEngine.UI;
using ImageAndVideoPicker;

public class BackButtonManager : MonoBehaviour
{
    public GameObject backButton;

    void Start()
    {
        backButton.SetActive(false);
    }

    public void enableBack()
    {
        backButton.SetActive(true);
    }

    public void disableBack()
    {
        backButton.SetActive(false);
    }

    public void back()
    {
        MainUIManager.instance.fakeInputBack = true;
    }
}
