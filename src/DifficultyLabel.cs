using UnityEngine;

/// <summary>
/// The name of a difficulty, in its colour (green, yellow, red) or white.
/// </summary>
public class DifficultyLabel : MonoBehaviour
{
    public UILabel label;

    public void Set(Difficulty difficulty, bool colored)
    {
        label.text = GameModeKeys.GetLevelName(difficulty);
        if (!colored)
        {
            label.color = Color.white;
        }
        else if (difficulty == Difficulty.Easy)
        {
            label.color = new Color(0.4f, 0.9f, 0.3f, 1f);
        }
        else if (difficulty == Difficulty.Normal)
        {
            label.color = new Color(1f, 0.85f, 0.2f, 1f);
        }
        else
        {
            label.color = new Color(1f, 0.3f, 0.3f, 1f);
        }
    }
}
