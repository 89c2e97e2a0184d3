/*
 * Shows a trophy filter play mode by handing it to the attached ModeLabel.
 */
using P31RestKit;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ProfileTrophiesFilterButton_Mode : MonoBehaviour
{
    public ModeLabel modeLabel;

    public void Set(GamePlayMode mode)
    {
        modeLabel.Set(mode, true, true);
    }
}
