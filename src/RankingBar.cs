/*
 * Fills one row of a ranking list with a rank, a name, an avatar, and then a total score,
 * per-category ranks or a category percentage. RankingMenu creates the row and calls one of the
 * init methods. initMonth and initCategory both run initGeneral first, which hides both optional
 * sections, and then show the part they need again. All colours come from the menu's styling
 * methods.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RankingBar : MonoBehaviour
{
    /// <summary>
    /// Holds the lower-cased name. It matches the avatar in the player descriptions and is the
    /// profile argument in goProfile. refreshPhoto does nothing while it is empty.
    /// </summary>
    public String nameLowered;
    public Text rankText;
    public RawImage photo;
    public Text nameText;
    
    public GameObject categorie;
    public Text rankSpText;
    public Text rankStText;
    public Text rankTiText;
    
    public GameObject catscore;
    public Text scoreText;
    
    /// <summary>
    /// sumRank defaults to -1. Any value of zero or less leaves scoreText unchanged and hides the
    /// score section.
    /// </summary>
    public void initGeneral(RankingMenu menu, int rank, String name, int sumRank = -1)
    {
        rankText.text = rank.ToString() + ".";
        menu.modifyTextWithRank(rank, rankText);
        
        // The own-player styling runs after the rank styling so it overrides those colours. The
        // name comparison ignores case.
        if (MainUIManager.instance.savedProfile.ToLower().Equals(name.ToLower()))
        {
            menu.modifyTextWithMyRank(rankText);
        }

        nameText.text = name;
        nameLowered = name.ToLower();

        if (sumRank > 0)
        {
            scoreText.text = sumRank.ToString();
        }
        
        menu.modifyTextWithRank(rank, nameText);
        if (MainUIManager.instance.savedProfile.ToLower().Equals(name.ToLower()))
        {
            menu.modifyTextWithMyRank(nameText);
        }
        
        categorie.SetActive(false);
        catscore.SetActive(sumRank > 0);

        // The avatar is set only when a description with the same lower-cased name has one;
        // otherwise the photo keeps its current texture.
        if (RetrieveIFC.instance.allPlayerProps != null)
        {
            PlayerDescIFC playerDesc = RetrieveIFC.instance.allPlayerProps
                .Find(c => c.name.ToLower() == nameLowered);

            if (playerDesc != null && playerDesc.avatar != null)
            {
                photo.texture = playerDesc.avatar;
            }
        }
    }

    /// <summary>
    /// Lets the photo update when player descriptions become available after the row was built,
    /// reusing the name stored by initGeneral.
    /// </summary>
    public void refreshPhoto()
    {
        if (!String.IsNullOrEmpty(nameLowered))
        {
            PlayerDescIFC playerDesc = RetrieveIFC.instance.allPlayerProps
                .Find(c => c.name.ToLower() == nameLowered);

            if (playerDesc != null && playerDesc.avatar != null)
            {
                photo.texture = playerDesc.avatar;
            }   
        }
    }

    public void initMonth(RankingMenu menu, int rank, String name, int rankSp, int rankSt, int rankTi)
    {
        initGeneral(menu, rank, name);
        
        categorie.SetActive(true);
        rankSpText.text = rankSp.ToString();
        menu.modifyTextWithRank(rankSp, rankSpText);
        resize(rankSp, rankSpText);
        
        rankStText.text = rankSt.ToString();
        menu.modifyTextWithRank(rankSt, rankStText);
        resize(rankSt, rankStText);
        
        rankTiText.text = rankTi.ToString();
        menu.modifyTextWithRank(rankTi, rankTiText);
        resize(rankTi, rankTiText);
    }

    /// <summary>
    /// Must run after initMonth, because it overwrites the rank texts that initMonth set. Each
    /// category without a positive score gets "?" and the no-rank colours.
    /// </summary>
    public void hasScoredInCategory(RankingMenu menu, bool sp, bool st, bool ti)
    {
        if (!sp)
        {
            rankSpText.text = "?";
            menu.modifyTextWithNoRank(rankSpText);
        }

        if (!st)
        {
            rankStText.text = "?";
            menu.modifyTextWithNoRank(rankStText);
        }

        if (!ti)
        {
            rankTiText.text = "?";
            menu.modifyTextWithNoRank(rankTiText);
        }
    }

    public void initCategory(RankingMenu menu, int rank, String name, float score)
    {
        initGeneral(menu, rank, name);
        catscore.SetActive(true);
        // The score is a fraction, so 0.8734 becomes "87.34%".
        scoreText.text = (score * 100f).ToString("0.00") + "%";
    }

    /// <summary>
    /// Ranks 1 and 2 are enlarged to 1.2 and 1.1, and rank 3 keeps normal size. Every other value,
    /// including 0 or negatives, shrinks to 0.85.
    /// </summary>
    public void resize(int rank, Text text)
    {
        if (rank == 1)
        {
            text.transform.localScale = Vector3.one * 1.2f;
        }
        else if (rank == 2)
        {
            text.transform.localScale = Vector3.one * 1.1f;
        }
        else if (rank == 3)
        {
            text.transform.localScale = Vector3.one;
        }
        else
        {
            text.transform.localScale = Vector3.one * 0.85f;
        }
    }

    public void goProfile()
    {
        MainUIManager.instance.goToMenu("Profile", nameLowered, true);
    }
}
