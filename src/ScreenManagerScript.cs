/*
 * Drives the menu panels: main menu, options, quit, a parental arithmetic check, instructions and
 * about. Each panel is first activated, then its window and button are slid to the centre with
 * LeanTween. To hide a panel, they are slid back to stored positions and the panel is deactivated
 * in the tween's completion callback. The parental check opens from a menu button and, on a
 * correct answer, goes on to options or quit depending on which button opened it. _AnimationLock
 * guards the parental flow until the show tweens finish, and _bLock guards instructions and about
 * until their hide completes. Sounds go through the SoundManagerScript.instance singleton.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScreenManagerScript : MonoBehaviour
{
	public GameObject screenOptions;
	public GameObject screenMainMenu;
	public GameObject screenQuit;
	public GameObject screenParent;
	public GameObject screenInstructions;
	public GameObject screenAbout;

	[Header("Option screen")]
	public GameObject windowOption;
	public GameObject buttonOption;

	public GameObject buttonMusic;
	public GameObject buttonSounds;

	/// <summary>
	/// Captured from the options window and button in Start. They are also the hide targets for the
	/// parental, instructions and about panels, so those panels slide back to the options screen's
	/// start offsets.
	/// </summary>
	Vector3 vecBasePosWindow;
	Vector3 vecBasePosButton;

	/// <summary>
	/// Off-screen targets that hideMenu moves the three menu buttons to.
	/// </summary>
	Vector3 bQBVec = new Vector3(320f, 320f, 0f);
	Vector3 bOBVec = new Vector3(-320, 320f, 0f);
	Vector3 bPBVec = new Vector3(0f, -880f, 0f);


	[Header("Menu screen")]
	public GameObject buttonQuit;
	public GameObject buttonOptions;
	public GameObject buttonPuzzle;

    [Header("Quit screen")]
	public GameObject windowQuit;
	Vector3 vecQuitBase;
	Vector3 vecReturnPuzzle;

	[Header("Parent screen")]
	public GameObject buttonQuit2;
	public GameObject windowParent;
	/// <summary>
	/// Index 0 to 2 of the answer button that shows the correct sum, matched against the button
	/// names b1 to b3.
	/// </summary>
	private int correctButtonIdx;

    [Header("Instructions screen")]
	public GameObject windowInstructions;
	public GameObject buttonInstructionsQuit;


	[Header("About screen")]
	public GameObject windowAbout;
	public GameObject buttonAboutQuit;
	/// <summary>
	/// Set while instructions or about is open, and cleared only by their deactivate callbacks.
	/// </summary>
	private bool _bLock;


	[Header("Images")]
	public Sprite ic_on;
	public Sprite ic_off;
	public Sprite ic_snd_on;
	public Sprite ic_snd_off;

	[Header("Shadow")]
	public GameObject globalShadow;



	// Start is called before the first frame update
	void Start()
	{
		// All base positions must be read before any show or hide tween runs, which is why
		// showMenuScreen is called only after these lines.
		vecBasePosWindow = windowOption.GetComponent<RectTransform>().anchoredPosition;
		vecBasePosButton = buttonOption.GetComponent<RectTransform>().anchoredPosition;
		vecReturnPuzzle = buttonPuzzle.GetComponent<RectTransform>().anchoredPosition;
		vecQuitBase= windowQuit.GetComponent<RectTransform>().anchoredPosition;
		// The puzzle button returns to its own x but always to y -440.
		vecReturnPuzzle.y = -440f;

		showMenuScreen();

	}

	// Update is called once per frame
	void Update()
	{


	}

	void Awake()
	{
        // Runs before Start and sets the starting visibility. The parental, instructions and about
        // screens are left as they are in the scene.
        screenQuit.SetActive(false);
        screenOptions.SetActive(false);
        screenMainMenu.SetActive(true);
	}




	public void callOptions()
	{
		screenOptions.SetActive(true);
		showOptionsScreen(0f);

		hideMenu();

	}

	public void callOptionsFromParental()
	{
		screenOptions.SetActive(true);
		// Icons are synced from the sound manager's flags before the panel slides in.
		buttonMusic.transform.GetChild(0).GetComponent<Image>().sprite = (SoundManagerScript.instance.bMusic) ? ic_on : ic_off;
		buttonSounds.transform.GetChild(0).GetComponent<Image>().sprite = (SoundManagerScript.instance.bSfx) ? ic_snd_on : ic_snd_off;

		// The 0.45 s delay lets the 0.4 s parental hide tween finish first.
		showOptionsScreen(0.45f);
		hideParentScreen();

	}

	public void callQuitFromParental()
	{
		screenQuit.SetActive(true);
		SoundManagerScript.instance.playSfxClick();

		showQuitScreen(0.4f);
		hideParentScreen();

	}

	public void executeButtonLeft()
	{
		callParentalLock();
	}

	/// <summary>
	/// 0 means options (opened from Button_settings) and 1 means the quit dialog. executePress
	/// reads it after a correct answer.
	/// </summary>
	int _nextMode;

	bool _AnimationLock;

	public void callParentalLock()
	{
		// The lock set here is cleared by the completion of showParentScreen's button tween.
		if (isLock()) return;
		lockAnimation();

		SoundManagerScript.instance.playSfxClick();

		// Relies on the EventSystem's selected object being the button that was just clicked.
		string name = EventSystem.current.currentSelectedGameObject.name;

		_nextMode = (name.Equals("Button_settings")) ? 0 : 1;

		screenParent.SetActive(true);

		// The integer Random.Range excludes its maximum, so each operand is 1 to 9 and the sum is
		// 2 to 18.
		int fNmbr = Random.Range(1, 10);
		int sNmbr = Random.Range(1, 10);
		int nRes = fNmbr + sNmbr;


		correctButtonIdx = Random.Range(0, 3);

		// Child path (1,1,0) is the question label and (1,1,1) holds the three answer buttons,
		// each with its label at child 0.
		screenParent.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().text = fNmbr + " + " + sNmbr + " = ?";

		for (int i = 0; i < 3; i++)
		{
			// Decoys are drawn separately for each wrong button, so two decoys can show the same
			// number, but none equals nRes.
			screenParent.transform.GetChild(1).GetChild(1).GetChild(1).GetChild(i).GetChild(0).GetComponent<TextMeshProUGUI>().text = ((correctButtonIdx == i) ? "" + nRes : "" + getValue(nRes));
		}


		darkScreen();
		showParentScreen();
		hideMenu();

	}

	private void darkScreen()
	{
		// The shadow's parent must be active before the fade. lightScreen deactivates it again
		// when its fade ends.
		globalShadow.transform.parent.gameObject.SetActive(true);

		// Fades the shadow's alpha from 0 to 0.5 over 0.4 s, writing the colour back on each tween
		// update.
		LeanTween.value(globalShadow, 0.0f, 0.5f, 0.4f).setOnUpdate((float val) =>
		{
			Image _img = globalShadow.GetComponent<Image>();
			Color tmpColor = _img.color;
			tmpColor.a = val;
			_img.color = tmpColor;
		});
	}

	private void lightScreen()
	{
		LeanTween.value(globalShadow, 0.5f, 0.0f, 0.4f).setOnUpdate((float val) =>
		{
			Image _img = globalShadow.GetComponent<Image>();
			Color tmpColor = _img.color;
			tmpColor.a = val;
			_img.color = tmpColor;
		}).setOnComplete(DisableShadow);
	}

	private void DisableShadow()
	{
		globalShadow.transform.parent.gameObject.SetActive(false);
	}

	private int getValue(int answer)
	{
		// Range 1 to 18 covers every possible sum. The loop redraws only on a match with the
		// answer, so it ends, since 17 other values remain.
		int randomInt = Random.Range(1, 19);

		while (answer == randomInt)
		{
			randomInt = Random.Range(1, 19);
		}

		return randomInt;
	}


	/// <summary>
	/// Returns from options: the menu is reactivated and slides in while options slides out.
	/// </summary>
	public void callMenu()
    {
		SoundManagerScript.instance.playSfxClick();
		screenMainMenu.SetActive(true);
		hideOptionScreen();

		showMenuScreen();
    }


	public void callMenuFromQuit()
    {
		SoundManagerScript.instance.playSfxClick();
		screenMainMenu.SetActive(true);
		hideQuitScreen();

		showMenuScreen();
    }

	public void QuitApp()
	{
		SoundManagerScript.instance.playSfxClick();
		Application.Quit();
	}

	public void clicOnQuitParental()
	{
		if (isLock()) return; //animation is playing, return
		if (!screenParent.gameObject.activeSelf) return; //locked though in android back click appears


		SoundManagerScript.instance.playSfxClick();
		returnToMenuFromParental();
	}

	public void returnToMenuFromParental()
	{
		// This lock is cleared when showMenuScreen's puzzle-button tween completes.
		lockAnimation();
		screenMainMenu.SetActive(true);
		hideParentScreen();

		showMenuScreen();
	}

	void showParentScreen()
	{
		LeanTween.move(windowParent.GetComponent<RectTransform>(), Vector3.zero, 0.4f).setEase(LeanTweenType.easeOutBack);
		// The unlock is tied to the button tween, which runs the same 0.4 s as the window tween.
		LeanTween.move(buttonQuit2.GetComponent<RectTransform>(), Vector3.zero, 0.4f).setOnComplete(unlockAnimationLock);

	}

	void hideParentScreen()
	{
		LeanTween.move(windowParent.GetComponent<RectTransform>(), vecBasePosWindow, 0.4f).setEase(LeanTweenType.easeInBack);
		// The screen is deactivated only after the slide-out, so the panel stays visible while it
		// moves.
		LeanTween.move(buttonQuit2.GetComponent<RectTransform>(), vecBasePosButton, 0.4f).setOnComplete(deactivateParental);
	}



	void showOptionsScreen(float wait)
	{
		LeanTween.move(windowOption.GetComponent<RectTransform>(), Vector3.zero, 0.4f).setEase(LeanTweenType.easeOutBack).setDelay(wait);
		LeanTween.move(buttonOption.GetComponent<RectTransform>(), Vector3.zero, 0.4f).setDelay(wait);
	}

	void hideOptionScreen()
	{
		LeanTween.move(windowOption.GetComponent<RectTransform>(), vecBasePosWindow, 0.4f).setEase(LeanTweenType.easeInBack);
		LeanTween.move(buttonOption.GetComponent<RectTransform>(), vecBasePosButton, 0.4f).setOnComplete(deactivateOptions);
	}

	void showMenuScreen()
	{
		// lightScreen runs on every return to the menu, including the first one from Start.
		lightScreen();
		LeanTween.move(buttonQuit.GetComponent<RectTransform>(), Vector3.zero, 0.4f);
		LeanTween.move(buttonOptions.GetComponent<RectTransform>(), Vector3.zero, 0.4f);
		LeanTween.move(buttonPuzzle.GetComponent<RectTransform>(), vecReturnPuzzle, 0.4f).setOnComplete(unlockAnimationLock);
	}

	void hideMenu()
	{
		LeanTween.move(buttonQuit.GetComponent<RectTransform>(), bQBVec, 0.4f);
		LeanTween.move(buttonOptions.GetComponent<RectTransform>(), bOBVec, 0.4f);
		// Only the last button's tween deactivates the menu. All three last 0.4 s.
		LeanTween.move(buttonPuzzle.GetComponent<RectTransform>(), bPBVec, 0.4f).setOnComplete(deactivateMenu);
	}

	void showQuitScreen(float wait)
	{
		LeanTween.move(windowQuit.GetComponent<RectTransform>(), Vector3.zero, 0.4f).setEase(LeanTweenType.easeOutBack).setDelay(wait);
	}

	void hideQuitScreen()
	{
		LeanTween.move(windowQuit.GetComponent<RectTransform>(), vecQuitBase, 0.4f).setEase(LeanTweenType.easeInBack).setOnComplete(deactivateQuit);
	}

	void deactivateMenu()
	{
		screenMainMenu.SetActive(false);
	}

	void deactivateOptions()
	{
		screenOptions.SetActive(false);
	}

	void deactivateQuit()
	{
		screenQuit.SetActive(false);
	}

	void deactivateParental()
	{
		screenParent.SetActive(false);
	}


	public void executeParentalLock()
    {
		if (isLock()) return; //animation is playing, return
		string name = EventSystem.current.currentSelectedGameObject.name;

		SoundManagerScript.instance.playSfxClick();
		// A wrong answer, or a selected object with any other name, goes back to the menu.
		if (name.Equals("b1") && correctButtonIdx == 0)
		{
			executePress();
		}
        else if (name.Equals("b2") && correctButtonIdx == 1)
		{
			executePress();
		}
		else if (name.Equals("b3") && correctButtonIdx == 2)
		{
			executePress();
		}
		else
		{
			//back to menu
			returnToMenuFromParental();
		}
	}

	void executePress()
	{
		if (_nextMode == 0)
		{
			callOptionsFromParental();
		}
		else
		{
			callQuitFromParental();
		}
	}

	public void switchMusic()
	{
		// The click plays before the toggle, so it depends on the sound flag alone.
		SoundManagerScript.instance.playSfxClick();
		SoundManagerScript.instance.switchMusic();
		buttonMusic.transform.GetChild(0).GetComponent<Image>().sprite = (SoundManagerScript.instance.bMusic) ? ic_on : ic_off;

	}

	public void switchSfx()
	{
		// Toggling before the click means the click is heard only when sounds are being turned on,
		// since playSfxClick returns while bSfx is false.
		SoundManagerScript.instance.switchSounds();
		SoundManagerScript.instance.playSfxClick();
		buttonSounds.transform.GetChild(0).GetComponent<Image>().sprite = (SoundManagerScript.instance.bSfx) ? ic_snd_on : ic_snd_off;
	}

	public void callInstructions()
	{
		if (_bLock) return; //call again			

		SoundManagerScript.instance.playSfxClick();
		
		screenInstructions.SetActive(true);
		// The 0.4 s delay lets the options window slide out first.
		showInstructions(0.4f);
		hideOptionScreen();
		_bLock = true;

	}


	void showInstructions(float wait)
	{
		LeanTween.move(windowInstructions.GetComponent<RectTransform>(), Vector3.zero, 0.4f).setEase(LeanTweenType.easeOutBack).setDelay(wait);
		LeanTween.move(buttonInstructionsQuit.GetComponent<RectTransform>(), Vector3.zero, 0.4f).setDelay(wait);
	}

	/// <summary>
	/// Neither this method nor callOptionFromAbout checks a lock or plays a click. _bLock is
	/// released later, by deactivateInstructions.
	/// </summary>
	public void callOptionFromIns()
	{
		screenOptions.SetActive(true);
		hideInstructions();
		showOptionsScreen(0.4f);

	}

	void hideInstructions()
	{
		LeanTween.move(windowInstructions.GetComponent<RectTransform>(), vecBasePosWindow, 0.4f).setEase(LeanTweenType.easeInBack);
		LeanTween.move(buttonInstructionsQuit.GetComponent<RectTransform>(), vecBasePosButton, 0.4f).setOnComplete(deactivateInstructions);
	}

	void deactivateInstructions()
	{
		screenInstructions.SetActive(false);
		_bLock = false;
	}


	public void callAbout()
	{
		if (_bLock) return; //call again

		SoundManagerScript.instance.playSfxClick();

		screenAbout.SetActive(true);
		showAbout(0.4f);
		hideOptionScreen();
		_bLock = true;

	}

	void showAbout(float wait)
	{
		LeanTween.move(windowAbout.GetComponent<RectTransform>(), Vector3.zero, 0.4f).setEase(LeanTweenType.easeOutBack).setDelay(wait);
		LeanTween.move(buttonAboutQuit.GetComponent<RectTransform>(), Vector3.zero, 0.4f).setDelay(wait);
	}

	public void callOptionFromAbout()
	{
		screenOptions.SetActive(true);
		hideAbout();
		showOptionsScreen(0.4f);
	}

	void hideAbout()
	{

		// Hides to the same base positions as the options window and button.
		LeanTween.move(windowAbout.GetComponent<RectTransform>(), vecBasePosWindow, 0.4f).setEase(LeanTweenType.easeInBack);
		LeanTween.move(buttonAboutQuit.GetComponent<RectTransform>(), vecBasePosButton, 0.4f).setOnComplete(deactivateAbout);
	}

	void deactivateAbout()
	{
		
		screenAbout.SetActive(false);
		_bLock = false;
	}




	void unlockAnimationLock()
    {
		_AnimationLock = false;
    }

	void lockAnimation()
    {
		_AnimationLock = true;
    }

	bool isLock()
    {
		return _AnimationLock;
    }

}
