/// <summary>
/// Names of the sounds said when a combo ends, by horseshoe tier (a combo of 1 to 5 or more).
/// </summary>
public class Voice {
	public static string[] voices = new string[] { "Good", "Great", "Excellent", "Amazing", "Incredible" };
}
