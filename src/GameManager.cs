/*
 * Runs a 4x4 sliding-tile puzzle. GameEventManager broadcasts start and game-over events through
 * static delegates, while GameManager deals the 15 tiles, reads swipes, slides tiles into the
 * empty cell and detects the solved order. On the first Update after Start, the stage moves from
 * NotStarted to Started, tiles are shuffled and the start event fires. While Started, each frame
 * advances the clock and handles input. The static currentStage is shared with ButtonScript, and
 * both drive MenuScript.instance to switch overlays.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class GameEventManager{
	public delegate void GameEvent();
	
	public static event GameEvent GameStart;
	public static event GameEvent GameOver;
	
	/// <summary>
	/// Invoking an event with no subscribers would throw on the null delegate, hence the checks in
	/// both triggers.
	/// </summary>
	public static void TriggerGameStart(){
		if(GameStart != null){
			GameStart();
		}
	}
	
	public static void TriggerGameOver(){
		if(GameOver != null){
			GameOver();
		}
	}
}

public class GameManager : MonoBehaviour
{
	public enum GameStages{ NotStarted=0, Started, Ended, Paused };
	public Transform[] tiles;
	public GUIText debugText;
	public TextMesh timeCounter;
	public TextMesh recordCounter;
	public TextMesh recordWord;
	public bool IsDebug;
	public static GameStages currentStage;
	public bool GameEndTest = false;
	/// <summary>
	/// Holds the instantiated tiles by index; each is renamed to its index "0".."14", and those
	/// names are how findRow, findCol, checkGameField and countInversions identify tiles.
	/// </summary>
	Transform[] objTiles = new Transform[15]; 
	private int row, col;
	/// <summary>
	/// Each cell holds its tile, or null for the empty one; row 0 is the top, and a cell's world
	/// position is (col*2, 0, row*-2).
	/// </summary>
	Transform [,] gameField = new  Transform[4,4];
	private bool isDown=false;
	/// <summary>
	/// While true, a tile is sliding and new presses and releases are ignored.
	/// </summary>
	private bool isMoving=false;
	private Vector3 oldMousePos;
	private Vector3 targetPosition;
	private Transform curTile;
	float TimeSpent = 0;
	float RecordTime = 0;

	void Start () {
		currentStage = GameStages.NotStarted;
		loadRecord ();
		generateObjTiles();
		if (!IsDebug)
			debugText.enabled = false;
	}

	void loadRecord(){
		// A stored 0, or no saved key, means no record yet, so the record text stays hidden.
		RecordTime = PlayerPrefs.GetFloat ("record", 0);
		if (RecordTime > 0) {
			TimeSpan time = TimeSpan.FromSeconds(RecordTime);
			// For example, 3725 seconds shows as 01:02:05.
			recordCounter.text = string.Format("{0:D2}:{1:D2}:{2:D2}",time.Hours,time.Minutes,time.Seconds);
		} else {
			recordCounter.renderer.enabled = false;
			recordWord.renderer.enabled = false;
		}
	}

	void setRecord(){
		// A lower time replaces the record; RecordTime 0 counts as unset, so the first finish
		// saves.
		if (RecordTime == 0 || TimeSpent < RecordTime) {
			RecordTime = TimeSpent;
			PlayerPrefs.SetFloat("record", RecordTime);
			PlayerPrefs.Save();
			TimeSpan time = TimeSpan.FromSeconds(RecordTime);
			recordCounter.text = string.Format("{0:D2}:{1:D2}:{2:D2}",time.Hours,time.Minutes,time.Seconds);
			recordCounter.renderer.enabled = true;
			recordWord.renderer.enabled = true;
		}
	}


	/// <summary>
	/// When the application is paused, this shows the pause overlay and sets Paused, the same as
	/// Escape does.
	/// </summary>
	void OnApplicationPause(bool paused){
		if (paused) {
			MenuScript.instance.PauseGameMenu ();
			currentStage = GameStages.Paused;
		}
	}


	void Update () {
		if(Input.GetKeyDown("escape")){
			if(currentStage == GameStages.Paused){
				// Show game objects on UI
				//If we were paused, go back to started, back to where we were
				MenuScript.instance.StartGameMenu();
				currentStage = GameStages.Started;
			}else if(currentStage == GameStages.Ended){
				// The game is quit when the game is over
				Application.Quit();
			}else{
				// Pause the game
				MenuScript.instance.PauseGameMenu();
				currentStage = GameStages.Paused;
			}
		}
		// Only Start sets NotStarted, so dealing and the start event happen once per scene load.
		if(currentStage == GameStages.NotStarted){
			currentStage = GameStages.Started;
			generateTiles();
			GameEventManager.TriggerGameStart();
			MenuScript.instance.StartGameMenu();
		}else if(currentStage == GameStages.Started){
			// Update new active time
			updateTime();
			doGameThings();
		}

	}

	void updateTime() {
		if (currentStage == GameStages.Started) {
			// Update new active time
			TimeSpent += Time.deltaTime;
			TimeSpan time = TimeSpan.FromSeconds(TimeSpent);
			timeCounter.text = string.Format("{0:D2}:{1:D2}:{2:D2}",time.Hours,time.Minutes,time.Seconds);
		}
	}

	void doGameThings(){
		// A press counts only when it hits a tile on the field. Row and col are kept until
		// release, so the swipe moves the pressed tile wherever the pointer ends up.
		if(!isMoving && !isDown && Input.GetMouseButtonDown(0)){
			oldMousePos = Input.mousePosition;
			Ray ray = Camera.main.ScreenPointToRay(oldMousePos);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit, 100)){
				Debug.Log(hit.transform.gameObject.name);
				row = findRow(hit.transform.gameObject.name);
				col = findCol(hit.transform.gameObject.name);
				debugText.text = string.Format("{0}:{1}",col,row);
				if(row != -1 && col != -1){
					isDown = true;
				}
			}
		}else if (!isMoving && isDown && Input.GetMouseButtonUp(0)) {

			isDown = false;
			Vector3 newMousePos = Input.mousePosition;
			Vector3 delta = newMousePos - oldMousePos ;
			int dir = -1;
			// The longer axis of the drag picks the direction: a drag of (30, -80) pixels is DOWN
			// (dir 3). Equal axes or no movement leave dir at -1, and nothing moves.
			if (delta.y > 0 && Mathf.Abs (delta.y) > Mathf.Abs (delta.x)) {
				//UP
				dir = 1;
			} else if (delta.y < 0 && Mathf.Abs (delta.y) > Mathf.Abs (delta.x)) {
				//DOWN
				dir = 3;
			} else if (delta.x > 0 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
				//RIGHT
				dir = 2;
			} else if (delta.x < 0 && Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
				//LEFT
				dir = 4;		
			}

			// Directions are 1 up, 2 right, 3 down, 4 left. A move is allowed only into an
			// adjacent empty cell inside the grid; the field array changes at once and the
			// transform follows over the next frames.
			if (dir != -1) {
				//UP
				if (dir == 1) {
					if (row > 0 && gameField [row - 1, col] == null) {
						curTile = gameField [row, col];
						gameField [row - 1, col] = curTile;
						// Subtracting (0,0,-2) adds 2 to z, which is one row up given the row*-2
						// layout.
						targetPosition = curTile.gameObject.transform.position - new Vector3 (0f, 0f, -2f);
						gameField [row, col] = null;
						isMoving = true;
					}
				}
				//DOWN
				if (dir == 3) {
					if (row < 3 && gameField [row + 1, col] == null) {
						curTile = gameField[row,col];
						gameField[row+1,col] = gameField[row,col];
						targetPosition = curTile.gameObject.transform.position - new Vector3 (0f, 0f, 2f);
						gameField[row,col] = null;
						isMoving = true;
					}
				} else if (dir == 2) {
					//RIGHT
					if (col < 3 && gameField [row, col + 1] == null) {
						curTile = gameField[row,col];
						gameField[row,col+1] = gameField[row,col];
						targetPosition = curTile.gameObject.transform.position - new Vector3 (-2f, 0f, 0f);
						gameField[row,col] = null;
						isMoving = true;
					}
				} else if (dir == 4) {
					//LEFT
					if (col > 0 && gameField [row, col - 1] == null) {
						curTile = gameField[row,col];
						gameField[row,col-1] = gameField[row,col];
						targetPosition = curTile.gameObject.transform.position - new Vector3 (2f, 0f, 0f);
						gameField[row,col] = null;
						isMoving = true;
					}		
				}
			}
		}
		if (isMoving) {
			// At 13 units per second, a 2-unit step takes about 0.15 seconds. MoveTowards lands
			// exactly on the target, so equal positions end the move and trigger the board check.
			Vector3 newPos = Vector3.MoveTowards(curTile.transform.position,targetPosition,Time.deltaTime*13);
			debugText.text = string.Format ("{0}", newPos);
			if (newPos != curTile.transform.position) {
				curTile.transform.position = newPos;
			} else {
				isMoving = false;
				debugText.text=string.Format("Donemoving");
				checkGameField();	
			}
		}

	}

	void checkGameField () {
		// Solved means the empty cell is bottom-right and tiles "0".."14" run row by row from the
		// top-left.
		if(
			(gameField[3,3] == null)&&
			(gameField[0,0].name == "0")&&
			(gameField[0,1].name == "1")&&
			(gameField[0,2].name == "2")&&
			(gameField[0,3].name == "3")&&
			(gameField[1,0].name == "4")&&
			(gameField[1,1].name == "5")&&
			(gameField[1,2].name == "6")&&
			(gameField[1,3].name == "7")&&
			(gameField[2,0].name == "8")&&
			(gameField[2,1].name == "9")&&
			(gameField[2,2].name == "10")&&
			(gameField[2,3].name == "11")&&
			(gameField[3,0].name == "12")&&
			(gameField[3,1].name == "13")&&
			(gameField[3,2].name == "14")){
			//GAME END!!!!!!
			doGameEnd();
			setRecord();
			MenuScript.instance.EndGameMenu ();
		}else{
			Debug.Log("Not end");
		}
	}


	void doGameEnd(){
		currentStage = GameStages.Ended;
		GameEventManager.TriggerGameOver();
	}

	/// <summary>
	/// Both scans return -1 for a name not on the field, such as a hit on a collider that is not a
	/// tile.
	/// </summary>
	int findRow(string gameObjName){
		for(int i = 0;i<4;i++){
			for(int j=0;j<4;j++){
				if(gameField[i,j] != null && gameField[i,j].gameObject.name == gameObjName){
					return i;
				}
			}
		}
		return -1;
	}




	int findCol(string gameObjName){
		for(int i = 0;i<4;i++){
			for(int j=0;j<4;j++){
				if(gameField[i,j] != null && gameField[i,j].gameObject.name == gameObjName){
					return j;
				}
			}
		}
		return -1;
	}















	void generateObjTiles(){
		for(int i = 0;i<tiles.Length;i++){
			// Tiles start at z -100, away from the grid, until generateTiles or genTestField
			// places them.
			objTiles[i] = Instantiate(tiles[i], new Vector3(0,0,-100),new Quaternion(0,180,0,0)) as Transform;
			objTiles[i].name = i.ToString();
		}
	}
	/// <summary>
	/// Lays the tiles out in solved order with [3,3] empty; it is used when GameEndTest is set.
	/// </summary>
	void genTestField(){
		int i = 0;
		for(int k = 0;k<4;k++){
			for(int j = 0;j<4;j++){
				gameField[k,j] = objTiles[i];
				gameField[k,j].position = new Vector3(j*2,0,k*-2);
				i++;
				if(i == 15){
					return;
				}
			}
		}
	}
	/// <summary>
	/// Counts the pairs of tiles that stand in the wrong order by their names 0..14.
	/// </summary>
	int countInversions(Transform[] order){
		// For example, names 1, 0, 2 give one inversion: the pair (1, 0).
		int count = 0;
		for(int i = 0;i<order.Length;i++){
			for(int j=i+1;j<order.Length;j++){
				if(int.Parse(order[i].name) > int.Parse(order[j].name)){
					count++;
				}
			}
		}
		return count;
	}
	void generateTiles(){

		// Empties every cell before dealing, so no stale reference remains.
		for(int i = 0;i<4;i++){
			for(int j=0;j<4;j++){
				gameField[i,j] = null;
			}
		}
		if(GameEndTest){
			genTestField();
			return;
		}
		Queue<Transform> randomQueue = new Queue<Transform>();

		while(true){
			int randomNumber = UnityEngine.Random.Range(0,15); //15 exclusive!
			// Redraws until it hits an unused tile, which yields a random permutation.
			while(randomQueue.Contains(objTiles[randomNumber])){
				randomNumber = UnityEngine.Random.Range(0,15);
			}
			randomQueue.Enqueue(objTiles[randomNumber]);
			// A permutation with an odd count is discarded whole, and drawing starts over.
			if(randomQueue.Count == 15){
				// Only deals with an even number of tile pairs in the wrong order can be solved.
				if(countInversions(randomQueue.ToArray()) % 2 == 0){
					break;
				}
				randomQueue.Clear();
			}
		}
		//Now generate positions
		for(int i = 0;i<4;i++){
			for(int j=0;j<4;j++){
				// Only 15 tiles are queued, so the last cell [3,3] stays empty.
				if(randomQueue.Count > 0){
					gameField[i,j] = randomQueue.Dequeue();
					gameField[i,j].position = new Vector3(j*2,0,i*-2);
				}
			}
		}
	}
}
