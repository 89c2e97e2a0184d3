using UnityEngine;

/// <summary>
/// A product's icon: the atlas sprite "icon_" + product id.
/// </summary>
public class ProductIcon : MonoBehaviour
{
    public UISprite sprite;

    public void Set(string productId)
    {
        sprite.spriteName = "icon_" + productId;
    }
}
