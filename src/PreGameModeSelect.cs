using UnityEngine;

/// <summary>
/// Lets the player switch between Standard and Brivotra play before a song; a locked product keeps
/// its mode.
/// </summary>
public class PreGameModeSelect : MonoBehaviour {
    public PreGameDialog pregame;

    public UILabel label;

    public UISprite leftSprite;
    public UISprite rightSprite;

    SpeedMultiplierController speedMultiplierController;

    GamePlayMode mode;
    bool isFixed;

    public void Set(GamePlayMode mode, string productId) {
        this.mode = mode;
        // Locked when the product is not visible or is Brivotra-exclusive; this is only ever set
        // to true here.
        isFixed = !ProductsTable.Instance.IsVisible(true, productId, false, false) || ProductsTable.Instance.IsBrivotraModeExclusive(productId);

        if (isFixed) {
            leftSprite.spriteName = "ic_up_gray";
            rightSprite.spriteName = "ic_up_gray";
            label.color = new Color(1.0f, 1.0f, 1.0f, 0.6f);

            // Exclusive products hide the arrows and show the label at full opacity, instead of
            // greyed out.
            if (ProductsTable.Instance.IsBrivotraModeExclusive(productId)) {
                leftSprite.gameObject.SetActive(false);
                rightSprite.gameObject.SetActive(false);
                label.color = Color.white;
            }
        }

        UpdateUI();
    }

    void UpdateUI() {
        if (mode == GamePlayMode.Standard) {
            label.text = Locale.Strings.standardMode;
        } else {
            label.text = Locale.Strings.brivotradMode;
        }
    }

    /// <summary>
    /// With two modes, left and right both flip to the other mode.
    /// </summary>
    void LeftCallback() {
        if (isFixed) return;

        if (mode == GamePlayMode.Standard) {
            mode = GamePlayMode.Brivotra;
        }
        else {
            mode = GamePlayMode.Standard;
        }

        UpdateUI();

        // The dialog is told after the label updates, so it sees the mode now shown.
        pregame.ChangeMode(mode);
    }

    void RightCallback() {
        if (isFixed) return;

        if (mode == GamePlayMode.Standard) {
            mode = GamePlayMode.Brivotra;
        }
        else {
            mode = GamePlayMode.Standard;
        }

        UpdateUI();

        pregame.ChangeMode(mode);
    }
}
