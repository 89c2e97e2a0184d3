/*
 * Lets the player step the speed multiplier before a song through a SpeedMultiplierController that
 * uses the OneToFour set and starts at TheGame.Speed_Multiplier. The label text changes only
 * through the controller's change event. Fix and UnFix lock or release the speed and grey out or
 * restore the arrows and label. Apply commits the choice.
 */
using UnityEngine;

public class PreGameSpeedAdjuster : MonoBehaviour {
    public UILabel label;

    public UISprite leftSprite;
    public UISprite rightSprite;

    SpeedMultiplierController speedMultiplierController;

    void Awake() {
        speedMultiplierController = new SpeedMultiplierController(false);
        speedMultiplierController.RegisterListener(SpeedChangedHandler);
        speedMultiplierController.SetUp(SpeedMultiplierController.SpeedMultiplierSet.OneToFour, TheGame.Speed_Multiplier);
    }

    void OnDestroy() {
        // Removes the handler so the controller stops calling into this destroyed component's
        // label.
        speedMultiplierController.UnRegisterListener(SpeedChangedHandler);
    }

    void SpeedChangedHandler(float oldSpeed, float newSpeed, bool isFixed) {
        // With "0.0#", a speed of 1.5 shows "x 1.5", 1.25 shows "x 1.25" and 2 shows "x 2.0".
        label.text = "x " + newSpeed.ToString("0.0#");
    }

    /// <summary>
    /// The label text is not set here, so it shows the fixed speed only if the controller raises
    /// its change event.
    /// </summary>
    public void Fix(float speed) {
        speedMultiplierController.FixSpeed(speed);
        leftSprite.spriteName = "ic_up_gray";
        rightSprite.spriteName = "ic_up_gray";
        label.color = new Color(1.0f, 1.0f, 1.0f, 0.6f);
    }

    public void UnFix() {
        speedMultiplierController.UnfixSpeed();
        leftSprite.spriteName = "ic_up";
        rightSprite.spriteName = "ic_up";
        label.color = new Color(1.0f, 1.0f, 1.0f, 1);
    }

    public void Apply() {
        speedMultiplierController.Apply();
    }

    void LeftCallback() {
        speedMultiplierController.SpeedDown();
    }

    void RightCallback() {
        speedMultiplierController.SpeedUp();
    }
}
