using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The score-submission menu. MainUIManager sets activeMenu while it is shown.
/// </summary>
public class SubmitMenu : MonoBehaviour
{
    public bool activeMenu;
    public ScrollRect scroll;

    public void init()
    {
        // Each opening starts at the top of the instructions.
        scroll.verticalNormalizedPosition = 1f;
    }
}
