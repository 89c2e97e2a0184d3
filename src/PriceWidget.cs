/*
 * Shows a price as a currency sprite next to an amount label, scaling the label's parent down when
 * an integer amount has more than five digits. Awake must run before Setup, because the integer
 * overload first restores the scale captured there.
 */
using UnityEngine;

public class PriceWidget : MonoBehaviour {

    private const int allowDigits = 5;

    public UISprite sprite;
    public UILabel valueLabel;

    private Vector3 startFontSize;

    private void Awake()
    {
        startFontSize = valueLabel.gameObject.transform.parent.localScale;
    }

    public void Setup(ConversionKey currency, int value)
    {
        valueLabel.transform.parent.localScale = startFontSize;

        // Counts decimal digits of a positive value: 123456 gives floor(5.09 + 1) = 6, so the
        // scale becomes 5/6.
        int digits = (int)Mathf.Floor(Mathf.Log10(value) + 1);
        
        if (digits > allowDigits)
        {
            float scale = (float)allowDigits / digits;

            valueLabel.transform.parent.localScale = new Vector3(
                startFontSize.x * scale, 
                startFontSize.y * scale, 
                1f);
        }

        Setup(currency, value.ToString("n0"));
    }

	public void Setup(ConversionKey currency, string value)
    {
        EasyShopHelper.SetupCurrencySprite(sprite, currency, null);

        string valueLabelText = value;

        if (currency == ConversionKey.None)
            sprite.enabled = false;
        else if (!string.IsNullOrEmpty(valueLabelText))
            valueLabelText = "     " + valueLabelText;
        else
            valueLabelText = string.Empty;

        valueLabel.text = valueLabelText;

        if (CurrencyHelper.IsBrivotraModeOnly(currency))
            gameObject.SetActive(false);
    }
}
