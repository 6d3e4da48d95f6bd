/*
 * Turns a clicked collider into a menu or game command. A press marks the button down, and a
 * release starts a short grow animation in Update. When the animation nearly reaches its target,
 * the button snaps back to its original size and runs the action chosen by ButtonType. Some
 * actions switch the shared GameManager.currentStage along with the overlay in
 * MenuScript.instance.
 */
using UnityEngine;

public class ButtonScript : MonoBehaviour
{
	public enum ButtonTypes { Exit, NewGame, PauseGame, MainMenu, ResumeGame, MainMenuStart, CompanyURL, QualitySelect };
	public ButtonTypes ButtonType = ButtonTypes.MainMenu;

	//Animation
	float TargetScale = 0.07f;
	float ScaleSpeed = 8.01f;
	private bool isDown = false;
	private bool IsAnimate = false;
	private float oldScale = 0;


	void Start()
	{
		oldScale = transform.localScale.x;
		// The button grows by 0.02 over its scene scale, so a scale of 0.05 gives a target of
		// 0.07; this replaces the field's initial value.
		TargetScale = oldScale + 0.02f;
	}

	void OnMouseUp()
	{
		if(IsAnimate)
			return;
		
		if(isDown)
		{
			IsAnimate = true;
		}
		
		isDown = false;
	}
	
	void Update()
	{
		if(IsAnimate)
		{
			Vector3 scale = transform.localScale;  
			scale.x = Mathf.Lerp (scale.x, TargetScale, Time.deltaTime * ScaleSpeed);
			scale.y = scale.x;  
			scale.z = scale.x;  
			transform.localScale = scale;
			
			// Lerp only approaches its target, so this 0.005 tolerance is what ends the animation;
			// with a target of 0.07 it stops once x reaches 0.065.
			if(scale.x >= TargetScale - 0.005f)
			{
				IsAnimate = false;
				scale.x = oldScale;  
				scale.y = scale.x;  
				scale.z = scale.x;
				transform.localScale = scale;
				
				// OnMouseUp already cleared isDown, so it is set again here for the isDown checks
				// in DoButtonLogic to pass.
				isDown = true;
				DoButtonLogic();
			}
		}
	}
	
	void OnMouseDown()
	{
		if(IsAnimate)
			return;
		
		isDown = true;
	}
	
	void OnMouseExit()
	{
		// Dragging off the button before release cancels the click, because OnMouseUp then finds
		// isDown false.
		isDown = false;
	}
	
	void DoButtonLogic()
	{
		if(ButtonType == ButtonTypes.Exit && isDown == true)
		{
			Application.Quit();
			//Game quits
		}
		else if(ButtonType == ButtonTypes.MainMenuStart && isDown == true)
		{
			Application.LoadLevel("MainGame");
		}
		else if(ButtonType == ButtonTypes.MainMenu && isDown == true)
		{
			Application.LoadLevel("MenuScene");
		}
		else if(ButtonType == ButtonTypes.ResumeGame && isDown == true)
		{			
			Time.timeScale = 1;
			MenuScript.instance.StartGameMenu();
			GameManager.currentStage = GameManager.GameStages.Started;
		}
		else if(ButtonType == ButtonTypes.NewGame && isDown == true)
		{			
			Application.LoadLevel("MainGame");		
		}
		else if(ButtonType == ButtonTypes.PauseGame && isDown == true)
		{
			MenuScript.instance.PauseGameMenu();
			GameManager.currentStage = GameManager.GameStages.Paused;
		}
		else if(ButtonType == ButtonTypes.CompanyURL && isDown == true)
		{
			Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Games+Studio");
		}
	}
}
