using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys store products and level packs through the billing service and grants what it confirms.
/// </summary>
public static class Purchaser
{
    public static void buyProduct(MarketProduct product)
    {
        BillingService.Purchase(product.Key, onPurchaseResult);
    }

    public static void buyLevelPack(string market_key)
    {
        BillingService.Purchase(market_key, onPurchaseResult);
    }

    public static void restore()
    {
        BillingService.Restore(grant);
    }

    static void onPurchaseResult(string product_id, bool success)
    {
        if (!success)
        {
            Debug.Log("Purchase failed: " + product_id);
            return;
        }
        grant(product_id);
    }

    /// <summary>
    /// Store products and level packs share one id space, so the id alone tells what to grant.
    /// </summary>
    static void grant(string product_id)
    {
        MarketProduct product = MarketProduct.products.Find(p => p.Key == product_id);
        if (product != null)
        {
            if (product.isAdBlockProduct())
            {
                ProfileManager.setProperty("ad_block", 1);
                ProfileManager.saveProfile();
                MainMenuScene.updateAdBlockButton();
            }
            else
            {
                ProfileManager.setProperty("hint_count", ProfileManager.getProperty("hint_count", 0) + product.HintsCount);
                ProfileManager.saveProfile();
                MainMenuScene.updateHints();
                // Bought from the gameplay store, the level's hint texts show the new count too.
                if (LevelController.Instance)
                    LevelController.Instance.updateHints();
            }
            return;
        }
        LevelPack pack = LevelPack.packages.Find(p => p.Key == product_id);
        if (pack != null)
            LevelPack.purchaseSuccess(pack);
    }
}
