/*
 * Switches the overlay between three states by activating or deactivating assigned scene objects.
 * Playing shows only the pause text. Pausing shows resume, new game, menu and exit over
 * gameTransPlane. The end state swaps resume for the end text. GameManager and ButtonScript reach
 * it through the static instance.
 */
using UnityEngine;

public class MenuScript : MonoBehaviour
{
	public Transform gameEndText;
	public Transform gameNewGameText;
	public Transform gameResumeText;
	public Transform gameMenuText;
	public Transform gameExitText;
	public Transform gameTransPlane;
	public Transform gamePauseText;
	
	public static MenuScript instance;

	void Start()
	{
		// Callers rely on instance, so this Start must have run before they use it; the overlay
		// then opens in the playing state.
		instance = this;

		StartGameMenu ();
	}

	public void PauseGameMenu()
	{
		gameResumeText.gameObject.SetActive(true);
		gameNewGameText.gameObject.SetActive(true);
		gameMenuText.gameObject.SetActive(true);
		gameEndText.gameObject.SetActive(false);
		gameMenuText.gameObject.SetActive(true);
		gameExitText.gameObject.SetActive(true);
		gameTransPlane.gameObject.SetActive(true);
		gamePauseText.gameObject.SetActive(false);
	}

	public void EndGameMenu()
	{
		gameResumeText.gameObject.SetActive(false);
		gameNewGameText.gameObject.SetActive(true);
		gameMenuText.gameObject.SetActive(true);
		gameEndText.gameObject.SetActive(true);
		gameMenuText.gameObject.SetActive(true);
		gameExitText.gameObject.SetActive(true);
		gameTransPlane.gameObject.SetActive(true);
		gamePauseText.gameObject.SetActive(false);
	}


	public void StartGameMenu()
	{
		gameResumeText.gameObject.SetActive(false);
		gameNewGameText.gameObject.SetActive(false);
		gameMenuText.gameObject.SetActive(false);
		gameEndText.gameObject.SetActive(false);
		gameMenuText.gameObject.SetActive(false);
		gameExitText.gameObject.SetActive(false);
		gameTransPlane.gameObject.SetActive(false);
		gamePauseText.gameObject.SetActive(true);
	}
}
