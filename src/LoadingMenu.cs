/*
 * Only exposes the loading text label; it has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingMenu : MonoBehaviour
{
    public Text textLoading;
}
