using UnityEngine;

public class RequestView : MonoBehaviour {

	AvatarView avatarView;
	tk2dTextMesh textMeshName;
	tk2dTextMesh textMeshDescription;
	tk2dUIItem buttonButton;
	tk2dTextMesh textMeshButton;
	RequestType type;

	public event Callback<RequestView> OnAccepted = delegate {};

	/// <summary>
	/// Is assigned automatically.
	/// Represents Parse request ID.
	/// </summary>
	public string ID { get; set; }

	/// <summary>
	/// Avatar.
	/// Same as PowerUpSelect.FriendRequestView.Avatar.UserID.
	/// </summary>
	public string UserID { get { return avatarView.UserID; } set { avatarView.UserID = value; } }

	/// <summary>
	/// Name.
	/// Same as PowerUpSelect.FriendRequestView.Avatar.UserName.
	/// </summary>
	public string Name { get { return textMeshName.text; } set { textMeshName.text = value; } }

	/// <summary>
	/// Set to RequestType.Send when it is a request to send a life.
	/// Set to RequestType.Receive when it is a request to give a life.
	/// </summary>
	public RequestType Type { 
		// Only Send and Receive set texts; any other value keeps the previous button and
		// description labels.
		set {
			type = value;
			switch (type) {
			case RequestType.Send:
				textMeshButton.text = DalrilinLocale.Get("Messages:Request:Send:Button");
				textMeshDescription.text = DalrilinLocale.Get("Messages:Request:Send:Description");
				break;
			case RequestType.Receive:
				textMeshButton.text = DalrilinLocale.Get("Messages:Request:Receive:Button");
				textMeshDescription.text = DalrilinLocale.Get("Messages:Request:Receive:Description");
				break;
			}
		}
		get {
			return type;
		}
	}

	/// <summary>
	/// Child paths are fixed; a renamed child makes FindChild fail here, before any property setter
	/// can run.
	/// </summary>
	void Awake() {
		avatarView = gameObject.FindChild("AvatarFrame/Avatar").GetComponent<AvatarView>();
		textMeshName = gameObject.FindChild("Name").GetComponent<tk2dTextMesh>();
		textMeshDescription = gameObject.FindChild("Description").GetComponent<tk2dTextMesh>();
		buttonButton = gameObject.FindChild("Button").GetComponent<tk2dUIItem>();
		textMeshButton = gameObject.FindChild("Button/Label").GetComponent<tk2dTextMesh>();
	}

	/// <summary>
	/// Handlers are attached while enabled and detached on disable, so a disabled view never raises
	/// OnAccepted.
	/// </summary>
	void OnEnable() {
		buttonButton.OnClick += buttonButton_OnClick;
	}

	void OnDisable() {
		buttonButton.OnClick -= buttonButton_OnClick;
	}
	
	void buttonButton_OnClick () {
		// The button disables itself before raising OnAccepted, so a second tap cannot accept the
		// same request twice; nothing in this class turns it back on.
		buttonButton.enabled = false;
		OnAccepted(this);
	}
}
