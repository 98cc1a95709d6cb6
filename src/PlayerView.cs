/*
 * One row of a friends leaderboard. Awake caches its avatar, text meshes and ask button, and each
 * property writes straight through to them, so none may be set before Awake. Clicking the ask
 * button sends one energy request to this row's user and hides the button.
 */
using UnityEngine;

public class PlayerView : MonoBehaviour
{
    private AvatarView avatarView;
    private tk2dTextMesh textMeshPosition;
    private tk2dTextMesh textMeshName;
    private tk2dTextMesh textMeshScore;
    private tk2dUIItem buttonAsk;

    private int position;
    private int score;

    public string UserID { get { return avatarView.UserID; } set { avatarView.UserID = value; } }
    /// <summary>
    /// The number is stored and shown as plain text, e.g. 3 reads 3.
    /// </summary>
    public int Position { get { return position; } set { position = value; textMeshPosition.text = position + string.Empty; } }
    public string Name { get { return textMeshName.text; } set { textMeshName.text = value; } }
    /// <summary>
    /// Formats with group separators under the current culture, e.g. 12345 becomes 12,345 with
    /// English settings.
    /// </summary>
    public int Score { get { return score; } set { score = value; textMeshScore.text = string.Format("{0:n0}", score); } }
    /// <summary>
    /// Backed by the button's own active flag, so the button holds this state.
    /// </summary>
    public bool CanAsk { get { return buttonAsk.gameObject.activeSelf; } set { buttonAsk.gameObject.SetActive(value); } }

    private void Awake()
    {
        avatarView = gameObject.FindChild("AvatarFrame/Avatar").GetComponent<AvatarView>();
        textMeshPosition = gameObject.FindChild("Position").GetComponent<tk2dTextMesh>();
        textMeshName = gameObject.FindChild("Name").GetComponent<tk2dTextMesh>();
        textMeshScore = gameObject.FindChild("Score").GetComponent<tk2dTextMesh>();
        buttonAsk = gameObject.FindChild("ButtonAsk").GetComponent<tk2dUIItem>();
    }
    private void OnEnable()
    {
        buttonAsk.OnClick += buttonAsk_OnClick;
    }
    private void OnDisable()
    {
        buttonAsk.OnClick -= buttonAsk_OnClick;
    }

    private void buttonAsk_OnClick()
    {
        Messages.AskForEnergy(new[] { UserID });

        CanAsk = false;
    }
}
