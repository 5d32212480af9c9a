/*
 * Holds a tile's value, color and joker flags on a Unity scene object.
 */
using UnityEngine;
using Okey.Business.util;
using Okey.Business;

public class PlayerTile : MonoBehaviour {
	public  int value;
	public Okey.Business.Color color;
	public bool falseJoker;
	public bool joker;

	public PlayerTile(){}
}
