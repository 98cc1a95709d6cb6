/// <summary>
/// The tutorial for level index 1 (shown as level 2).
/// </summary>
public class Tutorial1 : TutorialUI<Tutorial1> {

	protected override int Level { get { return 1; } }
}
