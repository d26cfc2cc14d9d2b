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
    }

    public void disableBack()
    {
    }

    /// <summary>
    /// Sets the flag DefiMenu.Update treats like an Escape press while the rules view is open.
    /// </summary>
    public void back()
    {
        MainUIManager.instance.fakeInputBack = true;
    }
}
