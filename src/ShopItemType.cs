/// <summary>
/// Kinds of item the shop sells: decks, boosts, badge refills and gold coins.
/// </summary>
public enum ShopItemType
{
    DECK,
    BOOST,
    BADGE_REFILL,
    GOLD_COINS
}
