using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level slot of a suggestion: low (11 and below), middle (12 to 14) or high (15 and up).
/// </summary>
[Serializable]
public class SongLevel
{
    public GameObject obj;
    public Text type;
    public Text level;
}

/// <summary>
/// One row of the suggestion list, filled by VoteMenu.createVSong.
/// </summary>
public class SongEntry : MonoBehaviour
{
    public Text nameProposition;
    public int numberOfLike;
    public Text title;
    public Text pack;
    public VoteMenu master;
    public string typeString;
    public List<SongLevel> allLevels;
    public Text likes;
    public string stringStatus;
    // Icons for "ok", pending and "nok", in that order.
    public List<GameObject> status;
}
