/// <summary>
/// State of a level or of one of its objectives.
/// </summary>
public enum Status {
	None,
	Playing,
	Complete,
	Failed
}
