/*
 * Lets the local player drag a tile with the pointer and carries out the resulting move when it is
 * dropped. OnBeginDrag uses the parent's tag, the hand size and the turn to set at most one of
 * three flags: a draw from the player's get slot, a move from a BarSlot, or a tile taken from the
 * EndSlot parent. A drag starts only when a flag is set and auto-play is off. OnEndDrag branches
 * on the object under the pointer to discard, finish the game, draw, or put the tile back. Unless
 * the game has finished, it then restores the layout, raycast blocking and scale.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Okey.Business;
using Okey.Business.util;
using UnityEngine.UI;


public class DragHandeler : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Shared with Slot.OnDrop, which moves this object into an empty slot. It is set only when a
	/// drag really starts, and cleared at the end of OnEndDrag unless the game has finished.
	/// </summary>
	public static GameObject itemBeingDragged;
	Vector3 startPosition;
	Transform startParent;
	/// <summary>
	/// The three flags are chosen by distinct parent tags, so at most one of them is true after
	/// OnBeginDrag.
	/// </summary>
	bool drawFromDiscarded = false;
	bool drawFromCenter = false;
	bool drawFromBarSlot = false;

	float bigSizeScale = 1.2f;

	/// <summary>
	/// Holds the scale saved by BigSize so that NormalSize can restore it.
	/// </summary>
	float localx; //Dışarıdan gelen x değerine küçük formatı atayacak olan değişkeni oluşturalım.
	float localy;
	float localz;

	Game game;

	/// <summary>
	/// Created at drag start for the previous player's top discard inside the get slot; destroyed
	/// when that draw is abandoned.
	/// </summary>
	GameObject previousPlayerDiscardedObject = null;

	public void Start()
	{		
		// Starting at scale 1 means BigSize produces 1.2 during a drag.
		transform.GetComponent<RectTransform>().localScale = new Vector3 (1, 1, 1);
		// Needs a scene object tagged "Game" that carries a Game component.
		game = GameObject.FindGameObjectWithTag("Game").GetComponent<Game>();
	}


	/// <summary>
	/// Alpha 1 shows the tile from the EndSlot parent and alpha 0 hides it again.
	/// </summary>
	private void ChangeAlpha(float alpha)
	{
		Image loImage = GetComponent<Image>();
		UnityEngine.Color loColor = loImage.color;
		loColor.a = alpha;
		loImage.color = loColor;
	}


	#region IBeginDragHandler implementation
	/// <summary>
	/// Raises the begin drag event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnBeginDrag(PointerEventData eventData)
	{
		GameObject parentGO = transform.parent.gameObject;

		// A draw from the discard needs the tile to sit in the player's own get slot, a 14-tile
		// hand and the player's turn.
		if (parentGO.tag == "DiscardSlot" && parentGO == game.player.myGetSlot && game.player.myTiles.Count == 14 && game.gameState.GetTurn() == game.player.myIndex)
		{
			int prevPlayer = OkeyUtil.previousPlayer(game.player.myIndex);
			Tile tile = game.gameState.TopDiscardedTileForPlayer(prevPlayer);
			if (tile != null)
			{
				previousPlayerDiscardedObject = game.GetTileGameObject(tile, game.player.myGetSlot.transform);
				
			}
			drawFromDiscarded = true;
		}
		else
		{
			drawFromDiscarded = false;
		}

		if (parentGO.tag == "BarSlot")
		{
			drawFromBarSlot = true;
		}
		else
		{
			drawFromBarSlot = false;
		}

		if (parentGO.tag == "EndSlot" && game.player.myTiles.Count == 14 && game.gameState.GetTurn() == game.player.myIndex)
		{
			ChangeAlpha (1f);
			drawFromCenter = true;
		} 
		else
		{
			drawFromCenter = false;
		}
		
		if (drawFromBarSlot || drawFromDiscarded || drawFromCenter)
		{
			// While auto-play is on, no drag state is set up and the flags are cleared, so OnDrag
			// and OnEndDrag do nothing.
			if(!game.player.playAuto) {
				if(drawFromCenter){
					AudioSource.PlayClipAtPoint(game.tile3Sound, transform.position);
				}
				else {
					AudioSource.PlayClipAtPoint(game.tile1Sound, transform.position);
				}
				
				// Turning the layout off stops it from repositioning children while this tile is
				// moved by hand.
				transform.parent.GetComponent<GridLayoutGroup>().enabled = false;
				itemBeingDragged = gameObject;
				startPosition = transform.position;
				startParent = transform.parent;
				// With raycasts no longer blocked by the tile, pointerCurrentRaycast in OnEndDrag
				// reports the object underneath it.
				GetComponent<CanvasGroup>().blocksRaycasts = false;


				BigSize();


				// Needs an object tagged "Clicked"; the tile stays its child until a drop or the
				// code below reparents it.
				transform.SetParent( GameObject.FindGameObjectWithTag("Clicked").transform );
			}
			else
			{
				drawFromBarSlot = drawFromDiscarded = drawFromCenter = false;
			}
		}
		
	}
	#endregion
	#region IDragHandler implementation
	public void OnDrag(PointerEventData eventData)
	{
		if (drawFromDiscarded || drawFromBarSlot || drawFromCenter)
		{
			// Tracks the screen-space mouse position each frame of the drag.
			transform.position = Input.mousePosition;
		}
	}
	#endregion
	#region IEndDragHandler implementation
	public void OnEndDrag(PointerEventData eventData)
	{
		if (drawFromDiscarded || drawFromBarSlot || drawFromCenter)
		{
			AudioSource.PlayClipAtPoint(game.tile2Sound, transform.position);

			game.txtMessage.text = string.Empty;
			GameObject go = eventData.pointerCurrentRaycast.gameObject;
			
			// Dropping onto a tile already in the player's discard slot, during their own turn.
			if (go != null && go.name == "Tile(Clone)" && go.transform.parent != null && go.transform.parent.gameObject == game.player.myDiscardSlot && game.gameState.GetTurn() == game.player.myIndex)
			{

				// burda 14 değil 15 yapmayınca eli atıyor 15 okudugunda birseyi anlıyor 14 de anlamı yok
				if (game.player.myTiles.Count == 15)
				{
					// destroy the target(last discarded tile)
					Destroy (go);

					// The tile object that was there has been destroyed, and the dragged tile is
					// played and takes its place.
					game.player.Play(itemBeingDragged.GetComponent<PlayerTile>());
					itemBeingDragged.transform.SetParent (game.player.myDiscardSlot.transform);
				}
				else
				{
					// With any hand size other than 15, the tile returns to where it started and
					// the prompt message is shown.
					transform.position = startPosition;
					transform.SetParent (startParent);
					if (drawFromCenter)
					{
						ChangeAlpha(0f);
					}
					if (drawFromDiscarded && previousPlayerDiscardedObject != null)
					{
						Destroy(previousPlayerDiscardedObject);
					}
					
					//Taş Çekin Yazısını çıkar		
					game.txtMessage.text = "Lütfen Bir Taş Çekin";
				}

			}
			else if (go != null && go.tag == "DiscardSlot" && go == game.player.myDiscardSlot && game.player.myTiles.Count == 15)
			{				
				// Dropping on the discard slot itself with 15 tiles re-enables the source layout
				// and plays the tile.
				startParent.GetComponent<GridLayoutGroup>().enabled = true;
				PlayerTile playerTile = itemBeingDragged.GetComponent<PlayerTile>();
				// The name is looked up with joker cleared and the flag is restored afterwards, so
				// the sprite comes from the tile's own name; Game.GetTileGameObject uses the same
				// pattern.
				if (playerTile.joker)
				{
					playerTile.joker = false;
					itemBeingDragged.GetComponent<Image>().sprite = game.tileSprites[System.Array.IndexOf(game.tileNames, playerTile.GetTileName())];
					playerTile.joker = true;
				}
				game.player.Play (playerTile);
				itemBeingDragged.transform.SetParent (game.player.myDiscardSlot.transform);
			}
			else if (go != null && go.transform.parent.tag == "EndSlot" && !drawFromCenter && game.gameState.GetTurn() == game.player.myIndex)
			{
				// A drop on a child of EndSlot during the player's turn counts as a try to finish;
				// PlayerWinControl decides whether the hand wins.
				if(this.game.player.PlayerWinControl())
				{

					PlayerTile pt = itemBeingDragged.GetComponent<PlayerTile> ();
					if(pt.joker)
					{
						Debug.Log("Player"+game.player.myIndex+ " Joker ile Oyunu Bitirdi");
					}

					game.player.PlayerWinAndMoneyEarn(pt.joker);

					// Hiding the tile and setting isGameFinished makes the cleanup block at the
					// end of this method skip.
					itemBeingDragged.SetActive(false);
					game.isGameFinished = true;

				}else
				{
					transform.position = startPosition;
					transform.SetParent (startParent);
					if (drawFromDiscarded && previousPlayerDiscardedObject != null)
					{
						Destroy(previousPlayerDiscardedObject);
					}
					//Sıra Bekleyin Yazısı çıkartılacak

					if(game.gameState.GetTurn() != game.player.myIndex)
					{
						game.txtMessage.text = "Lütfen Sıranızı Bekleyiniz";
						
					}else if(game.player.myTiles.Count == 14)
					{
						game.txtMessage.text = "Lütfen Bir Taş Çekin";
					}
					else
					{
						game.txtMessage.text = "Hatalı Taş Dizimi";
					}
				}
				
			}
			else if (go != null && go.tag == "BarSlot")
			{
				// A drop on a BarSlot performs a pending draw when there are 14 tiles and it is
				// the player's turn; moving within the rack relies on Slot.OnDrop having already
				// reparented the tile.
				if (drawFromDiscarded && game.player.myTiles.Count == 14 && game.gameState.GetTurn() == game.player.myIndex)
				{
					game.player.DrawFromDiscarded();
				}

				if (drawFromCenter && game.player.myTiles.Count == 14 && game.gameState.GetTurn() == game.player.myIndex)
				{
					// The dragged tile goes back and is hidden, and the target slot is passed on
					// to DrawFromCenter.
					transform.position = startPosition;
					transform.SetParent (startParent);
					ChangeAlpha(0f);
					game.player.DrawFromCenter(go);
				}
			}
			else
			{
				// Any other target cancels the drag: the tile is hidden or the temporary discard
				// object is removed, and the tile is returned.
				if (drawFromCenter)
				{
					ChangeAlpha(0f);
				}

				if (drawFromDiscarded)
				{
					if (previousPlayerDiscardedObject != null)
					{
						Destroy(previousPlayerDiscardedObject);
					}
				}
		
				
				transform.position = startPosition;
				transform.SetParent (startParent);
				Debug.Log (go != null ? go.name : "null");

				drawFromBarSlot = false;
				drawFromDiscarded = false;
			}
			
			
			if(this.gameObject != null && game.isGameFinished == false) // Eğer Oyuncu OyunuBıtirmediyse
			{
				// This enables the layout of whichever parent the tile ended under, so it is
				// placed in its new or original slot.
				transform.parent.GetComponent<GridLayoutGroup>().enabled = true;
				itemBeingDragged = null;
				GetComponent<CanvasGroup>().blocksRaycasts = true;
				
				NormalSize();
			}

		}
	}

	#endregion

	/// <summary>
	/// This stores the current scale before it grows by bigSizeScale (1.2), so a scale of 1 becomes
	/// 1.2 while dragging.
	/// </summary>
	void BigSize() //BigSize Metodu ile boyutları yukarda küçültmüş olduğumuz objeyi büyütmeye çalışacağız..
	{
		localx = transform.localScale.x; //X değerini Geçici olarak tanımlayalım.
		localy = transform.localScale.y;
		localz = transform.localScale.z;

		transform.localScale = new Vector3(transform.localScale.x*bigSizeScale, transform.localScale.y*bigSizeScale, transform.localScale.z*bigSizeScale);
	}

	void NormalSize()
	{
		// Both assignments set the same transform's scale, so the tile ends at 1 no matter what
		// was saved: for example 1 becomes 1.2 during the drag, then 1 again.
		transform.localScale = new Vector3 (localx, localy, localz);
		transform.GetComponent<RectTransform>().localScale = new Vector3 (1, 1, 1);
	}

}
