using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of prices or rewards: one PriceWidget (cloned from the prefab) per currency of a rewards
/// JSON such as {"ThapPoint":20,"TmTicket":1}, laid out by the grid.
/// </summary>
public class PriceWidgetTable : MonoBehaviour
{
    public UIGrid grid;
    public PriceWidget widgetPrefab;

    public void Clear()
    {
        foreach (Transform child in grid.transform)
        {
            // Hidden at once, so a Reposition in this frame skips it; gone at the frame's end.
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Null or empty JSON (no rewards) adds nothing.
    /// </summary>
    public void Add(string rewardsJSON)
    {
        Dictionary<string, object> rewards = string.IsNullOrEmpty(rewardsJSON) ? null : MiniJSON.Deserialize(rewardsJSON) as Dictionary<string, object>;
        if (rewards == null)
        {
            return;
        }
        foreach (KeyValuePair<string, object> reward in rewards)
        {
            PriceWidget widget = Instantiate(widgetPrefab);
            widget.transform.SetParent(grid.transform);
            widget.Setup(EnumParser.Parse(reward.Key, ConversionKey.None), System.Convert.ToInt32(reward.Value));
        }
        grid.Reposition();
    }
}
