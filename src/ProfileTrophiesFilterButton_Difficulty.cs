/*
 * Shows a trophy filter difficulty by handing it to the attached DifficultyLabel.
 */
using P31RestKit;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ProfileTrophiesFilterButton_Difficulty : MonoBehaviour
{
    public DifficultyLabel difficultyLabel;

    public void Set(Difficulty difficulty)
    {
        difficultyLabel.Set(difficulty, true);
    }

    
}
