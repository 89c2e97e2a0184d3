using UnityEngine;

/// <summary>
/// The rank badge of a play: sprite "rank_s", "rank_a", ...
/// </summary>
public class RankSprite : MonoBehaviour
{
    public UISprite sprite;

    public void SetRank(Rank rank)
    {
        sprite.spriteName = "rank_" + rank.ToString().ToLowerInvariant();
    }
}
