/// <summary>
/// The tutorial for level index 0 (shown as level 1).
/// </summary>
public class Tutorial0 : TutorialUI<Tutorial0> {

	protected override int Level { get { return 0; } }
}
