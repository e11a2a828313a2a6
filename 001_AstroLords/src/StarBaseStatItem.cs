/*
 * Fills one stat row from a buff: its localized name, one description line per linked source, its
 * category icon and its formatted value.
 */
using System.Text;
using AstroLords.Domain;
using UnityEngine;

public class StarBaseStatItem : MonoBehaviour
{
    [SerializeField]
    UILabel _descriptionLabel;
    [SerializeField]
    UILabel _improveLabel;
    [SerializeField]
    UILabel _valueLabel;
    [SerializeField]
    UISprite _statIcon;

    void Start()
    {
    }

    void Update()
    {
    }


    public void SetItemInStarBaseStatistic(StatInfo info, StatBuffInfo eachBuff)
    {
        _improveLabel.text = eachBuff.getLocalizedName;
        StringBuilder descriptionString = new StringBuilder();
        float value = 0;
        foreach (StatBuffLinkInfo linkInfo in eachBuff.links)
        {
            // AppendLine puts each link title on its own line, leaving a trailing newline after
            // the last one.
            descriptionString.AppendLine(linkInfo.getTitle);
            value += linkInfo.buff.buffValue;
        }
        _statIcon.spriteName = eachBuff.statisticsCategoryPicture;

        _descriptionLabel.text = descriptionString.ToString();
        _valueLabel.text = eachBuff.getBuffValue;
    }
    
   
}
