/*
 * Holds the scene references and the match state for the local player's view. Start creates the
 * GameState, reads the jokers and builds tileNames in parallel with tileSprites, so a tile's name
 * maps to its sprite by index. GetTileGameObject and the indicator sprite depend on this mapping.
 * Update runs the turn countdown and starts auto-play when time runs out. handleGameFinished logs
 * the winning hand, fills the result screen and animates the amount.
 */
using UnityEngine;
using UnityEngine.UI;
using Okey.Business;
using Okey.Business.util;
using System.Collections.Generic;
using System.Collections;

public class Game : MonoBehaviour 
{
	public List<Sprite> tileSprites;
	public string[] tileNames;

	public GameObject tilePrefab;
	public GameObject tilePrefabClosed;
	
	public float playerTime = 45;
	
	public Player player;
	public PlayerAI[] players;
	
	public List<int> roomMoneyValuesForJoin;
	public List<int> roomMoneyValuesForEarn;
	public List<int> roomTimes; 

	public int gameFinished = 0;
	public int noMoreTiles = 0;

	public int numMoves = 0;
	public bool timerEnabled = true;

	
	public GameObject timerObject;
	public GameObject gostergeObject;
	public GameObject winScreen;
	public GameObject loseScreen;
	public Text txtWinScreen;
	
	public GameObject endSlot;
	public Text txtMessage;
	public GameObject messageBox;
	public Text txtMessageBox;
		
	public GameObject Console;
	public Text txtConsole;
	public Scrollbar scrollConsole;
	
	public GameState gameState;
	
	private float timer;
	public Text playerTimeText;
	public Text txtTileCount;
	
	public Tile falseJoker;	
	public Tile joker;

	public bool isGameFinished;

	public AudioClip tile1Sound;
	public AudioClip tile2Sound;
	public AudioClip tile3Sound;

	public SpriteLibrary spriteLibrary;
	
	void Start () {		
		// NeverSleep keeps the screen from dimming during the game.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		timer = playerTime;
		
		// game state
		gameState = new GameState();
		
		falseJoker = gameState.GetFalseJoker();
		joker = gameState.GetJoker();
		
		// tile names
		tileNames = new string[tileSprites.Count];
		for (int i=0; i<tileNames.Length; i++) 
		{
			tileNames[i] = tileSprites[i].name;
		}
		
		// Gösterge
		PlayerTile gosterge = gostergeObject.GetComponent<PlayerTile>();
		gosterge.value = gameState.GetFaceUpTile().value;
		gosterge.color = gameState.GetFaceUpTile().color;
		
		gostergeObject.GetComponent<Image>().sprite = tileSprites[System.Array.IndexOf(tileNames, gosterge.GetTileName())];
		
		// Sprite
		spriteLibrary = GameObject.FindGameObjectWithTag("SpriteLibrary").GetComponent<SpriteLibrary>();
		
	}

	void Update(){
		// The countdown runs only on the player's turn while timerEnabled is set; otherwise the
		// else branch resets it to playerTime every frame.
		if(gameState.GetTurn() == player.myIndex && timerEnabled){
			if(timer > 0){
				timer -= Time.deltaTime;
				playerTimeText.text = timer.ToIntString();
			}

			// For example, with playerTime 45 the prompt appears once the timer drops to 35 or
			// below.
			if(playerTime - timer >= 10){
				txtMessage.text = "Sıra Sizde, Taş atmanız bekleniyor";
			}

			// Disabling the timer before starting PlayAuto keeps the coroutine from being started
			// again on later frames.
			if(timer <= 0) {
				timerObject.SetActive(false);
				timerEnabled = false;
				timer = playerTime;
				playerTimeText.text = timer.ToIntString();
				StartCoroutine(player.PlayAuto());
			}
		} else
		{
			timerObject.SetActive(false);
			timerEnabled = false;
			timer = playerTime;
			playerTimeText.text = timer.ToIntString();
		}
	}

	/// <summary>
	/// Builds a face-up tile object from a Tile: it copies the tile's fields, picks the sprite by
	/// name, parents it to the given transform and gives it a fixed 115 by 160 size.
	/// </summary>
	public GameObject GetTileGameObject(Tile tile, Transform instantiateTransform)
	{		
		GameObject newCard = Instantiate(tilePrefab, instantiateTransform.position, Quaternion.identity);
	
		
		PlayerTile playerTile = newCard.GetComponent<PlayerTile>();
		playerTile.color = tile.GetColor();
		playerTile.value = tile.GetValue();
		playerTile.falseJoker = tile.IsFalseJoker();
		playerTile.joker = tile.IsJoker();

		// joker handling
		if(playerTile.joker)
		{
			playerTile.joker = false;
			newCard.GetComponent<Image>().sprite = tileSprites[System.Array.IndexOf(tileNames, playerTile.GetTileName())];
			playerTile.joker = true;
		} else
		{
			newCard.GetComponent<Image>().sprite = tileSprites[System.Array.IndexOf(tileNames, tile.GetTileName())];
		}		
		
		//parent
		newCard.transform.SetParent(instantiateTransform);
		newCard.GetComponent<RectTransform>().sizeDelta = new Vector2 (115, 160);
		
		return newCard;
	}

	public GameObject GetTileClosedGameObject(Transform instantiateTransform)
	{		
		GameObject newCard = Instantiate(tilePrefabClosed, instantiateTransform.position, Quaternion.identity);
				
		//parent
		newCard.transform.SetParent(instantiateTransform);
		newCard.GetComponent<RectTransform>().sizeDelta = new Vector2 (115, 160);
		
		return newCard;
	}
	
	public void handleNoMoreTilesLeft()
	{
		messageBox.SetActive(true);
		txtMessageBox.text = "Taş kalmadı.";
		
		Log.info("Taş kalmadı, [ "+ numMoves + " ] kere oynandı");
	}

	public void handleGameFinished(string winner, Hand hand)
	{

		isGameFinished = true;
		
		Log.info("Oyun Bitti,  [ " + numMoves + " ] Kazanan "+ winner +" ");
		
		string pairs = "Çiftler: ";
		foreach (Pair pair in hand.GetPairs())
		{
			pairs += pair.ToString() + ",";
		}
		
		string sets = "Seriler: ";
		foreach (List<Tile> serie in hand.GetSeries())
		{
			foreach (Tile tile in serie)
			{
				sets += tile.ToString() + ",";
			}
		}

		
		Log.info(pairs);
		Log.info(sets);


		//victory calculation

		int winLoseCash = roomMoneyValuesForEarn[PlayerProfile.PlayerRoom];
		int winLoseCashForScreen = roomMoneyValuesForJoin[PlayerProfile.PlayerRoom];
		int winLoseRate = winLoseCash / roomMoneyValuesForJoin[PlayerProfile.PlayerRoom];


		GameWinLoseScreen loseManager = loseScreen.GetComponent<GameWinLoseScreen>();
		
		loseScreen.SetActive(true);
		
		loseManager.btnClose.SetActive(false);			
		loseManager.playerAvatar.sprite = spriteLibrary.avatars[PlayerProfile.PlayerAvatar];
		loseManager.txtPlayerName.text = winner;
		loseManager.txtRate.text = winLoseRate.ToString() + " Katı";
		loseManager.txtTotalCash.text = "$" + PlayerProfile.PlayerCash.ToString();
		loseManager.txtWinLoseCash.text = winLoseCashForScreen.ToString();		
		
		StartCoroutine(PlayerAIWinAnimation(loseManager, winLoseCashForScreen));
					
	}

	/// <summary>
	/// Counts up in steps of 10 and yields between steps, so the update never runs faster than once
	/// per frame. For example, a cash of 100 takes 11 steps and shows 0 to 100, while 95 stops at
	/// 90. The close button appears only after the loop ends.
	/// </summary>
	public IEnumerator PlayerAIWinAnimation(GameWinLoseScreen losescreen, int cash)
	{
		for (int i = 0; i <= cash; i+=10)
		{
			yield return new WaitForSeconds(0.001f);
			losescreen.txtWinLoseCash.text = "$"+ i.ToString();
		}
		
		losescreen.btnClose.SetActive(true);	
	}

}
