using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The parts of the win and lose screens that Game and Player fill in.
/// </summary>
public class GameWinLoseScreen : MonoBehaviour {
	public GameObject btnClose;
	public Image playerAvatar;
	public Text txtPlayerName;
	public Text txtRate;
	public Text txtTotalCash;
	public Text txtWinLoseCash;
}
