// Stand-in for the Google billing plugin (GooglePurchase): a purchase, known by its product id.
public class GooglePurchase
{
	public string productId { get; set; }
}
