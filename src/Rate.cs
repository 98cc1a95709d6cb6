/// <summary>
/// Holds every, the count of level ends that RateUI.TryShow requires.
/// </summary>
public class Rate {
	public class Config {
		public int every;
	}
	public static Config config = new Config();
}
