/*
 * A filter button for the pre-game item table. Clicking applies its filter, shows or hides the
 * more-theme object, and moves the camera back to its starting height. UpdateUI turns the button
 * blue when its filter is the table's current one.
 */
using UnityEngine;

public class PregameItemFilterWidget : MonoBehaviour {
    public PreGameItemTable table;
    public new Camera camera;

    public PregameItemFilter filter;
    public UISprite background;
    public UILabel label;

    Vector3 originalCamPos;

    public GameObject moreTheme;
    public bool showMoreThemeWidget;

    void Awake() {
        // Captured once, so Click can reset only the y coordinate and keep the camera's current x
        // and z.
        originalCamPos = camera.transform.localPosition;
    }

    public void UpdateUI() {
        if (filter == table.currentFilter) {
            background.spriteName = "buy_bt_bg_blue";
        } else {
            background.spriteName = "button2";
        }
    }

    void Click() {
        moreTheme.SetActive(showMoreThemeWidget);

        table.ApplyFilter(filter);

        Vector3 temp = camera.transform.localPosition;
        temp.y = originalCamPos.y;
        camera.transform.localPosition = temp;
    }
}
