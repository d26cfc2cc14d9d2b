using UnityEngine;

/// <summary>
/// Colours a ranking text from StartColor to EndColor; RankingMenu sets both by rank.
/// </summary>
public class Gradient : MonoBehaviour
{
    public Color StartColor;
    public Color EndColor;
}
