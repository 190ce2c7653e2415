using Soomla.Store;


/// <summary>
/// Store catalog: one currency, "One_SCORE", and four packs that buy it. Each pack's currency id
/// must match ONESCORE_VC's item id.
/// </summary>
public class StoreAssets : IStoreAssets
{


    public static VirtualCurrency ONESCORE_VC = new VirtualCurrency(
			"Score",								// name
			"base value",                           // description
			"One_SCORE"                             // item id
		);

    /// <summary>
    /// The number in the pack name is its product suffix and market price, not its amount: this
    /// pack gives 1000 score for a price of 500.
    /// </summary>
    public static VirtualCurrencyPack SCOREPKG500_VCP = new VirtualCurrencyPack(
            "Score Package 500",                                           // name
            "1000 Score",                                                 // description
            "Score_Pkg_500",                                                  // item id
            1000,                                                             // number of currencies in the pack
            "One_SCORE",                                                   // the currency associated with this pack
            new PurchaseWithMarket(SCOREPKG500_PRODUCT_ID, 500f)  // the way this pack is purchased
        );

    /// <summary>
    /// Gives 2500 score for a price of 1000.
    /// </summary>
    public static VirtualCurrencyPack SCOREPKG1000_VCP = new VirtualCurrencyPack(
            "Score Package 1000",                                           // name
            "2500 Score",                                                 // description
            "Score_Pkg_1000",                                                  // item id
            2500,                                                             // number of currencies in the pack
            "One_SCORE",                                                   // the currency associated with this pack
            new PurchaseWithMarket(SCOREPKG1000_PRODUCT_ID, 1000f)  // the way this pack is purchased
        );
    /// <summary>
    /// Gives 6000 score for a price of 2000.
    /// </summary>
    public static VirtualCurrencyPack SCOREPKG2000_VCP = new VirtualCurrencyPack(
            "Score Package 2000",                                           // name
            "6000 Score",                                                 // description
            "Score_Pkg_2000",                                                 // item id
            6000,                                                              // number of currencies in the pack
            "One_SCORE",                                                   // the currency associated with this pack
            new PurchaseWithMarket(SCOREPKG2000_PRODUCT_ID, 2000f)   // the way this pack is purchased
        );
    /// <summary>
    /// Gives 20000 score for a price of 5000.
    /// </summary>
    public static VirtualCurrencyPack SCOREPKG5000_VCP = new VirtualCurrencyPack(
            "Score Package 5000",                                           // name
            "20000 Score",                                                 // description
            "Score_Pkg_5000",                                                     // item id
            20000,                                                               // number of currencies in the pack
            "One_SCORE",                                                   // the currency associated with this pack
            new PurchaseWithMarket(SCOREPKG5000_PRODUCT_ID, 5000f)    // the way this pack is purchased
        );

    /// <summary>
    /// Menu.ProcessItem maps these ids back to their packs, so a new product id also needs a branch
    /// there.
    /// </summary>
    public const string SCOREPKG500_PRODUCT_ID = "com.cylevia.ms.scorepkg500";
    public const string SCOREPKG1000_PRODUCT_ID = "com.cylevia.ms.scorepkg1000";
    public const string SCOREPKG2000_PRODUCT_ID = "com.cylevia.ms.scorepkg2000";
    public const string SCOREPKG5000_PRODUCT_ID = "com.cylevia.ms.scorepkg5000";
    /// <summary>
    /// The store compares this number to tell whether the catalog changed; it stays 0 here.
    /// </summary>
    public int GetVersion()
    {
        return 0;
    }

    public VirtualCurrency[] GetCurrencies()
    {
        return new VirtualCurrency[] { ONESCORE_VC };
    }

    public VirtualGood[] GetGoods()
    {
        return new VirtualGood[] { };
    }

    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        // Only packs listed here are known to the store, so a pack left out cannot be bought
        // through BuyItem.
        return new VirtualCurrencyPack[] { SCOREPKG500_VCP, SCOREPKG1000_VCP, SCOREPKG2000_VCP, SCOREPKG5000_VCP };
    }

    public VirtualCategory[] GetCategories()
    {
        return new VirtualCategory[] { };
    } 
}
