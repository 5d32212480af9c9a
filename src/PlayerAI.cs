/*
 * Drives a computer-controlled Okey player in Unity. Start finds the Game object and binds myTiles
 * to this seat's live hand list. Play decides whether to draw and from where, asks the bot for a
 * Hand, discards through DiscardTile, and starts coroutines that animate the draw and the drop.
 * PlaySimulation runs the same decisions without any animation. A single free tile left after
 * arranging ends the game with GameFinishedException.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Okey.Business;
using Boomlagoon.JSON;
using System.Xml.Serialization;
using System;
using Okey.Business.util;
using Okey.Business.simulation;

public class PlayerAI : MonoBehaviour {

	/// <summary>
	/// Bound to GameState's live list for this seat, so draws and discards show up here without
	/// reassignment.
	/// </summary>
	public List<Tile> myTiles;
	public GameObject myDiscardSlot;
	public GameObject myGetSlot;
	public Image myImage;
	public Sprite PlayerActiveImage;
	public Sprite PlayerPassiveImage;
	public Text myName;
	public Text myMoney;
	public int index;
	private IOkeyBot logic;
	private Game game;
	private ResourceLoader loader;

	/// <summary>
	/// Seconds for each tween. The drop animation waits twice this so it starts after the draw
	/// animation.
	/// </summary>
	private float animationTime = 1f;

	public PlayerAI() {
		logic = new SmartOkeyBot ();
	}
	
	// Use this for initialization
	public void Start () {
		// Both components come from the single object tagged "Game", which also holds the
		// gameState used for this seat.
		game = GameObject.FindWithTag ("Game").GetComponent<Game> ();
		loader = GameObject.FindWithTag ("Game").GetComponent<ResourceLoader> ();

		myTiles = game.gameState.GetPlayerTiles () [index];
		MyInfo ();
	}

	void MyInfo() {
		
		// Picks a random gender, then a random avatar and name from the matching ResourceLoader
		// lists.
		Gender gender = Extension.RandomEnumValue<Gender> ();
		
		if (gender == Gender.male) {
			myImage.sprite = loader.manSprites.RandomSprite ();
			myName.text = loader.manNames[UnityEngine.Random.Range(0, loader.manNames.Count())];
		}
		else{
			myImage.sprite = loader.womanSprites.RandomSprite ();
			myName.text = loader.womanNames[UnityEngine.Random.Range(0, loader.womanNames.Count())];
		}
		
		// Range excludes its upper bound, so the amount lies between $1000 and $3900. For example,
		// 25 gives "$2500".
		myMoney.text = "$" + UnityEngine.Random.Range(10, 40).ToString() + "00";
	}

	public void Play(GameState gameState) {
		try{
			Tile tileDiscarded = null;
			Tile tileDrawed = null;
			bool drawFromCenter = false;
			bool drawFromDiscarded = false;

			myTiles = gameState.GetPlayerTiles()[index];
			Tile joker = gameState.GetJoker();
			HandComparator comparator = new HandComparator(joker);
			// A 15-tile hand has already drawn, as player 0 has at the deal, so it only discards.
			if(myTiles.Count() == 15) {
				Hand hand = logic.Play(joker, myTiles, false);
				tileDiscarded = DiscardTile(gameState, hand);
			} else if (myTiles.Count() == 14) {
				int previousPlayer = OkeyUtil.previousPlayer(index);
				Tile discardedTile = gameState.TopDiscardedTileOfPlayer(previousPlayer);
				Tile centerTile = gameState.TopCenterTile();
				// With 14 tiles it must draw first. When only one source has a tile, that source
				// is used.
				if(centerTile == null && discardedTile == null) {
					throw new Exception("Player " + index +" taş çekemez. Ortadaki ve atılmış taşlar bitti.");
				} else if (discardedTile == null && centerTile != null) {
					tileDrawed = gameState.DrawFromCenterTiles(index);
					drawFromCenter = true;
					Log.info("Play Center: " + myTiles.ListTileToString());
					Hand hand = logic.Play(joker, myTiles, false);
					tileDiscarded = DiscardTile(gameState, hand);
				} else if (centerTile == null && discardedTile != null) {
					tileDrawed = gameState.DrawFromDiscardedTiles(index);
					drawFromDiscarded = true;
					Log.info("Play Discarded: " + myTiles.ListTileToString());
					Hand hand = logic.Play(joker, myTiles, false);
					tileDiscarded = DiscardTile(gameState, hand);
				} else {
					Log.info("Play Choose: " + myTiles.ListTileToString());
					// Copies the hand for each trial so that comparing the two choices does not
					// change the game state.
					List<Tile> trialTiles = new List<Tile>(myTiles);
					trialTiles.Add(centerTile);
					Hand hand1 = logic.Play(joker, trialTiles, false);
					trialTiles = new List<Tile>(myTiles);
					trialTiles.Add(discardedTile);
					Hand hand2 = logic.Play(joker, trialTiles, false);
					// A positive result means the hand with the discarded tile (hand2) ranks
					// better, so the bot draws from the discards. A negative result means it draws
					// from the center.
					int result = comparator.Compare(hand1, hand2);
					if(result > 0 ) {
						tileDrawed = gameState.DrawFromDiscardedTiles(index);
						drawFromDiscarded = true;
					} else if(result < 0) {
						tileDrawed = gameState.DrawFromCenterTiles(index);
						drawFromCenter = true;
					} else {
						
						// On a tie, it takes the discard about 80% of the time.
						if(new System.Random().NextDouble() > 0.20) {
							tileDrawed = gameState.DrawFromDiscardedTiles(index);
							drawFromDiscarded = true;
						} else {
							tileDrawed = gameState.DrawFromCenterTiles(index);
							drawFromCenter = true;
						}
					}				
					Log.info("Play: " + myTiles.ListTileToString());
					// myTiles now holds 15 tiles after the draw, so the bot arranges the real hand
					// before discarding.
					Hand hand = logic.Play(joker, myTiles, false);
					tileDiscarded = DiscardTile(gameState, hand);
				}
				
				// Both coroutines start together; DropTileGameObject delays itself so the drop
				// runs after the draw.
				if (tileDrawed != null) {
					StartCoroutine (DrawTileGameObject (gameState, tileDrawed, drawFromCenter, drawFromDiscarded));
				} 
				
				if (tileDiscarded != null) {
					StartCoroutine (DropTileGameObject (tileDiscarded));
				}
			} else {
				throw new Exception("Tüm oyuncuların 14 yada 15 taşı olmalıdır. Player " + index + " - " + myTiles.Count() + " taşı var");
			}
		}catch(GameFinishedException){
			throw;
		}
		
	}

	/// <summary>
	/// Makes the same draw and discard choices as Play but starts no coroutines, so it can run
	/// without a scene.
	/// </summary>
	public void PlaySimulation(GameState gameState) {
		try {
			Tile tileDiscarded = null;
			Tile tileDrawed = null;
			myTiles = gameState.GetPlayerTiles () [index];
			Tile joker = gameState.GetJoker ();
			HandComparator comparator = new HandComparator (joker);
			if (myTiles.Count () == 15) {
				Hand hand = logic.Play (joker, myTiles, false);
				tileDiscarded = DiscardTile (gameState, hand);
			} else if (myTiles.Count () == 14) {
				int previousPlayer = OkeyUtil.previousPlayer (index);
				Tile discardedTile = gameState.TopDiscardedTileOfPlayer (previousPlayer);
				Tile centerTile = gameState.TopCenterTile ();
				if (centerTile == null && discardedTile == null) {
					throw new Exception ("Player " + index + " taş çekemez. Ortadaki ve atılmış taşlar bitti.");
				} else if (discardedTile == null && centerTile != null) {
					tileDrawed = gameState.DrawFromCenterTiles (index);
					Log.info ("Play Center: " + myTiles.ListTileToString ());
					Hand hand = logic.Play (joker, myTiles, false);
					tileDiscarded = DiscardTile (gameState, hand);
				} else if (centerTile == null && discardedTile != null) {
					tileDrawed = gameState.DrawFromDiscardedTiles (index);
					Log.info ("Play Discarded: " + myTiles.ListTileToString ());
					Hand hand = logic.Play (joker, myTiles, false);
					tileDiscarded = DiscardTile (gameState, hand);
				} else {
					Log.info ("Play Choose: " + myTiles.ListTileToString ());
					List<Tile> trialTiles = new List<Tile> (myTiles);
					trialTiles.Add (centerTile);
					Hand hand1 = logic.Play (joker, trialTiles, false);
					trialTiles = new List<Tile> (myTiles);
					trialTiles.Add (discardedTile);
					Hand hand2 = logic.Play (joker, trialTiles, false);
					int result = comparator.Compare (hand1, hand2);
					if (result > 0) {
						tileDrawed = gameState.DrawFromDiscardedTiles (index);
					} else if (result < 0) {
						tileDrawed = gameState.DrawFromCenterTiles (index);
					} else {

						if (new System.Random ().NextDouble () > 0.20) {
							tileDrawed = gameState.DrawFromDiscardedTiles (index);
						} else {
							tileDrawed = gameState.DrawFromCenterTiles (index);
						}
					}
					Log.info ("Play: " + myTiles.ListTileToString ());
					Hand hand = logic.Play (joker, myTiles, false);
					tileDiscarded = DiscardTile (gameState, hand);
				}
			} else {
				throw new Exception ("Tüm oyuncuların 14 yada 15 taşı olmalıdır. Player " + index + " - " + myTiles.Count () + " taşı var");
			}
		} catch (GameFinishedException) {
			throw;
		}
	}

	/// <summary>
	/// Animates the drawn tile into the player's position, then destroys the moving object.
	/// </summary>
	IEnumerator DrawTileGameObject(GameState gameState, Tile tileDrawed, bool drawFromCenter, bool drawFromDiscarded) {
		AudioSource.PlayClipAtPoint (game.tile1Sound, transform.position);
		Slot slot = myGetSlot.GetComponent<Slot> ();
		GameObject tileObject = null;
		// For a center draw, a face-down tile object is created at the end slot and moved to the
		// player.
		if (drawFromCenter) {
			
			tileObject = game.GetTileClosedGameObject(transform);
			tileObject.transform.position = game.endSlot.transform.position;
			iTween.MoveTo(tileObject, transform.position, animationTime);

		}
		
		// Layout is disabled so the grid does not snap the moving item back while it tweens.
		if (drawFromDiscarded && slot.item) {
			slot.GetComponent<GridLayoutGroup> ().enabled = false;
			tileObject = slot.item;
			iTween.MoveTo(slot.item, transform.position, animationTime);
			// The game state has already removed the drawn tile, so this shows the previous
			// player's next discard in the slot.
			int previousPlayer = OkeyUtil.previousPlayer(index);
			Tile discardedTile = gameState.TopDiscardedTileOfPlayer(previousPlayer);
			if (discardedTile != null) {
				GameObject discardedObject = game.GetTileGameObject (discardedTile, transform);
				discardedObject.transform.position = myGetSlot.transform.position;
				discardedObject.transform.SetParent (myGetSlot.transform);
			}
		}

		tileObject.transform.SetParent (GameObject.FindGameObjectWithTag ("Clicked").transform);

		yield return new WaitForSeconds(animationTime);
		slot.GetComponent<GridLayoutGroup> ().enabled = true;
		if (tileObject != null) {
			Destroy(tileObject);
		}
	}

	/// <summary>
	/// Waits for the draw animation, then creates the discarded tile and moves it into the discard
	/// slot.
	/// </summary>
	IEnumerator DropTileGameObject(Tile tileDiscarded) {
		yield return new WaitForSeconds(animationTime*2);
		AudioSource.PlayClipAtPoint (game.tile2Sound, transform.position);
		GameObject tileObject = game.GetTileGameObject (tileDiscarded, transform);
		Slot slot = myDiscardSlot.GetComponent<Slot> ();
		
		iTween.MoveTo(tileObject, myDiscardSlot.transform.position, animationTime);
		
		yield return new WaitForSeconds(animationTime);
		// The discard slot shows only the latest tile, so the older object is destroyed before the
		// new one is parented there.
		if (slot.item != null) {
			Destroy(slot.item);
		}
		tileObject.transform.SetParent (myDiscardSlot.transform);
	}

	/// <summary>
	/// Chooses which tile to discard from the bot's Hand and applies it to the game state.
	/// </summary>
	Tile DiscardTile(GameState gameState, Hand hand) {
		Tile joker = gameState.GetJoker();
		try{
			Log.debug("Player " + gameState.GetTurn() + " " + hand);
			Tile tileDiscarded;
			List<Tile> freeTiles = hand.GetFreeTiles();
			if (freeTiles.Count > 0) {
				// One free tile means the other 14 are all placed, so the hand wins instead of
				// discarding.
				if(freeTiles.Count()== 1) {
					Log.debug("Kazanan El : " + hand);
					throw new GameFinishedException(gameState.GetTurn(), hand);
				} else {
					Tile freeTile = freeTiles[0];
					// Skips a joker in first place when another free tile exists.
					if(freeTile.Equals(joker) && freeTiles.Count > 1) {
						freeTile = freeTiles[1];
					}
					
					tileDiscarded = freeTile;
					gameState.DiscardTile(index, freeTile);
				}
			} else {
				// With no free tiles, it discards the first tile of the first series, again
				// skipping a leading joker when possible.
				Tile tile = hand.GetSeries().ToArray()[0][0];
				if(tile.Equals(joker) && hand.GetSeries().ToArray()[0].Count() > 1) {
					tile = hand.GetSeries().ToArray()[0][1];
				}
				tileDiscarded = tile;
				gameState.DiscardTile(index, tile);
			}
			
			return tileDiscarded;
		}catch(GameFinishedException){
			throw;
		}
	}

	public override string ToString ()
	{
		return string.Format ("Player [index={0}]", index);
	}


}
