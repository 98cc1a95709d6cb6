// Stand-in for the Google billing plugin (GoogleSkuInfo): a product's price, as a test set it.
public class GoogleSkuInfo
{
	public string productId { get; set; }
	public long priceAmountMicros { get; set; }
	public string priceCurrencyCode { get; set; }
}
