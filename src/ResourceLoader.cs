using UnityEngine;

/// <summary>
/// Avatars and names for the computer opponents, by gender.
/// </summary>
public class ResourceLoader : MonoBehaviour {
	public Sprite[] manSprites;
	public Sprite[] womanSprites;
	public string[] manNames;
	public string[] womanNames;
}
