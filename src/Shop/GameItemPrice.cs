namespace ElteVan.Mimicry.Shop
{
    /// <summary>
    /// One price of an item in a supported currency; storeId names the store the price comes from
    /// ("Premium" for premium prices, null for the catalog price).
    /// </summary>
    public class GameItemPrice
    {
        public readonly uint amount;
        public readonly CurrencyInfo currency;
        public readonly string storeId;

        public GameItemPrice(uint amount, CurrencyInfo currency, string storeId)
        {
            this.amount = amount;
            this.currency = currency;
            this.storeId = storeId;
        }
    }
}
