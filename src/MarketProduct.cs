using System.Collections.Generic;

/// <summary>
/// A store item: a pack of hints or the ad block. Texts come from StringDictionary by
/// product_key; market_key is the id the billing service knows it by.
/// </summary>
public class MarketProduct
{
    private string product_key;
    private string market_key;
    private string price;
    private int hints_count;
    private bool ad_block;
    private string marker_key = string.Empty;

    public static List<MarketProduct> products = new List<MarketProduct>() {
        new MarketProduct{ product_key = "hints10", market_key = "hints10", hints_count = 10, price = "0.99$" },
        new MarketProduct{ product_key = "hints50", market_key = "hints50", hints_count = 50, price = "2.99$", marker_key = "hints50_marker" },
        new MarketProduct{ product_key = "adblock", market_key = "adblock", ad_block = true, price = "1.99$" },
    };

    public string Key { get { return market_key; } }
    public int HintsCount { get { return hints_count; } }
    public string Title { get { return StringDictionary.getTextByKey(product_key + "_title"); } }
    /// <summary>
    /// The ad block's text says when it is already owned, as updateAdBlockButton shows it later.
    /// </summary>
    public string Description
    {
        get
        {
            return ad_block ? getAdBlockDescription() : StringDictionary.getTextByKey(product_key + "_description");
        }
    }
    public string Price { get { return price; } }

    public bool hasMarker()
    {
        return marker_key != string.Empty;
    }

    public string getMarkerString()
    {
        return StringDictionary.getTextByKey(marker_key);
    }

    public bool isAdBlockProduct()
    {
        return ad_block;
    }

    public void productButtonPress()
    {
        Purchaser.buyProduct(this);
    }

    public static string getAdBlockDescription()
    {
        return ProfileManager.getProperty("ad_block", 0) == 1 ?
            StringDictionary.getTextByKey("adblock_owned") : StringDictionary.getTextByKey("adblock_description");
    }
}
