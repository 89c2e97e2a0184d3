using System.Collections.Generic;

/// <summary>
/// The products the current account owns; the range key is the product id.
/// </summary>
public class InventoryTable : TableBase
{
    static InventoryTable()
    {
        Instance = new InventoryTable();
        Instance.Setup(ServerScripts.Core_GenericQuery, EncodeHelper.Md5Hash("inventory.cache"), "Inventory", "AccountId", "ProductId");
    }
    public static InventoryTable Instance { get; private set; }

    public bool HasProduct(string productId)
    {
        return ddbTable.GetItem(AccountPortal.CurrentAccountID, productId) != null;
    }

    /// <summary>
    /// Adds the inventory items a server reply holds under "inventory".
    /// </summary>
    public void AddInventory(Dictionary<string, object> json, long? version)
    {
        TakeRecords(json, "inventory", version);
    }
}
