/*
 * Static accessors over PlayerPrefs for the local player's name, avatar, background, cash, room,
 * share setting and last bonus time. Getters return fixed defaults when a key is missing: 0 for
 * avatar, background and cash; 1 for share and room; and a default name. Setters write the same
 * keys.
 */
using Boomlagoon.JSON;
using Facebook.Unity;
using System;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class PlayerProfile : MonoBehaviour {

	private static string playerPhoto = "playerPhoto";
	private static string playerCash = "playerCash";
	private static string playerName = "playerName";
	private static string playerRoom = "playerRoom";
	private static string playerBackround = "playerBackround";
	private static string facebookShare = "facebookShare";
	private static string lastBonusDate = "lastBonusDate";


	public static string PlayerName {
		get { return PlayerPrefs.GetString (playerName, "Misafir"); }
	}

	public static int PlayerBackround {
		get { return PlayerPrefs.GetInt (playerBackround, 0); }
	}

	public static int PlayerAvatar {
		get { return PlayerPrefs.GetInt (playerPhoto, 0); }
	}

	public static int PlayerCash {
		get { return PlayerPrefs.GetInt (playerCash, 0); }
	}

	public static int FacebookShare {
		get { return PlayerPrefs.GetInt (facebookShare, 1); }
	}

	public static int PlayerRoom {
		get { return PlayerPrefs.GetInt (playerRoom, 1); }
	}

	public static DateTime LastBonusDate {
		// When no date is stored, the default is two days before now. The stored string is parsed
		// with Convert.ToDateTime in the current culture.
		get { return Convert.ToDateTime(PlayerPrefs.GetString (lastBonusDate, DateTime.Now.AddDays(-2).ToString())); }
	}

	public static void SetPlayerName(string name) {
		PlayerPrefs.SetString (playerName, name);
	}

	public static void SetPlayerBackround(int id) {
		PlayerPrefs.SetInt (playerBackround, id);
	}

	public static void SetPlayerAvatar(int id) {
		PlayerPrefs.SetInt (playerPhoto, id);
	}

	public static void SetPlayerCash(int cash) {
		PlayerPrefs.SetInt (playerCash, cash);
	}

	public static void SetFacebookShare(int enabled) {
		PlayerPrefs.SetInt (facebookShare, enabled);
	}

	public static void SetPlayerRoom(int room) {
		PlayerPrefs.SetInt (playerRoom, room);
	}

	public static void SetLastBonusDate(DateTime date) {
		// Stored as DateTime.ToString in the current culture, the form that LastBonusDate parses
		// back.
		PlayerPrefs.SetString (lastBonusDate, date.ToString());
	}
}
