using UnityEngine;

/// <summary>
/// The pre-game item list: one row per product under the grid, named by its product id. A filter
/// shows only its rows and highlights its filter button.
/// </summary>
public class PreGameItemTable : MonoBehaviour
{
    public UIGrid grid;
    public PregameItemFilter currentFilter = PregameItemFilter.All;

    public void ApplyFilter(PregameItemFilter filter)
    {
        currentFilter = filter;
        foreach (Transform row in grid.transform)
        {
            bool isTheme = ProductsTable.Instance.IsSkinProduct(row.name);
            row.gameObject.SetActive(filter == PregameItemFilter.All || (filter == PregameItemFilter.Themes) == isTheme);
        }
        grid.Reposition();

        foreach (PregameItemFilterWidget widget in FindObjectsOfType<PregameItemFilterWidget>())
        {
            widget.UpdateUI();
        }
    }
}
