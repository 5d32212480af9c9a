using UnityEngine;

/// <summary>
/// The player avatars, indexed by PlayerProfile.PlayerAvatar.
/// </summary>
public class SpriteLibrary : MonoBehaviour {
	public Sprite[] avatars;
}
