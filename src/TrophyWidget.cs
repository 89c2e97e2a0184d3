using UnityEngine;

/// <summary>
/// One trophy of a chart: "trophy_clear", "trophy_allcombo" or "trophy_allperfectorbrivotra" when
/// held, with "_off" while not.
/// </summary>
public class TrophyWidget : MonoBehaviour
{
    public UISprite sprite;

    public void Set(TrophyType type, bool isBrivotraMode, string productId, Lane lane, Difficulty difficulty)
    {
        bool owned = TrophyHelper.HasTrophy(type, isBrivotraMode, productId, lane, difficulty);
        sprite.spriteName = "trophy_" + type.ToString().ToLowerInvariant() + (owned ? string.Empty : "_off");
    }
}
