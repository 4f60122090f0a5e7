/*
 * Runs a character-selection screen where a scroll controller picks an index, and the matching
 * character model, prices, skill texts and buy, select or selected buttons are shown for it. Start
 * loads the chosen character and the ownership flags. FixedUpdate waits until the character data
 * has loaded, jumps once to the stored character, then follows the scroll position. Buying goes
 * through a confirm panel to buyYes, which charges guests locally and other players through the
 * character manager; selecting stores a new character code. currCharacter counts from 1, while
 * currID and the scroll index count from 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class characterSelection : MonoBehaviour
{
	private ScrollController scllCtrl_script;
	public GameObject scrollController;
	private characterManager charmngr_script;
	private MyPlayFabTransac mpft_script;
	private AudioSource _as;

	/// <summary>
	/// Zero-based index of the character on display; it tracks the scroll controller's
	/// minButtonNum.
	/// </summary>
	private int currID;
	/// <summary>
	/// One string per character index: "0" means not owned and shows the buy button, and any other
	/// value shows the select button.
	/// </summary>
	[HideInInspector]
	public string[] charPurchased;

	/// <summary>
	/// One-based number of the selected character, parsed from the stored code and written back by
	/// OnClickSelect.
	/// </summary>
	private int currCharacter;
	/// <summary>
	/// Set while a purchase is in progress so that repeated confirms are ignored; showHandIcon
	/// clears it two seconds later.
	/// </summary>
	private bool buying;
	private bool charRotate;
	private Quaternion charRotation;
	public GameObject buyParticle;
	public GameObject selectParticle;
	public AudioClip buySound;
	public AudioClip selectSound;
	
	private bool begin = true;
	/// <summary>
	/// Currency of the pending purchase, "SC" or "HC"; OnClickBuy chooses it and buyYes reads it.
	/// </summary>
	private string currency = "SC";
	
	public List<GameObject> characterList = new List<GameObject>();
	
	[Space(2)]
	[Header("[ UI ]")]
	public GameObject topBar;
	private GameObject _topBar;
	public GameObject bottomBar;
	public GameObject skillsPanel;
	public GameObject customPanel;
	public GameObject selectHand;
	public Text[] price;
	public Image[] currencyImg;
	public Text name;
	public Text skills;
	public Text skillSpeed;
	public Text skillPower;
	public Text skillAgility;
	public Text skillStamina;
	public GameObject buyBtn;
	public GameObject selectBtn;
	public GameObject selected;
	public GameObject confirmPanel;
	public GameObject messagePanel;

	
	void Awake ()
	{
		// The top bar prefab is only instantiated when a parent object named BARRAS exists in the
		// scene.
		if(topBar != null) {
			GameObject go = GameObject.Find("BARRAS");
			if(go != null) {
				_topBar = GameObject.Instantiate(topBar, Vector3.zero, Quaternion.identity);
				_topBar.name = "TopBar";
				_topBar.transform.SetParent(go.transform);
				_topBar.GetComponent<RectTransform>().sizeDelta = new Vector2(1,1);
			}
		}
		
		mpft_script = GetComponent<MyPlayFabTransac>();
	}

	void Start ()
	{
		string tmp = Ixrario.PlayerPrefs.GetStringACT("multiplayerCharacter");
		// The stored code is a letter followed by two digits, as OnClickSelect writes it; "A07"
		// gives character 7, which is currID 6.
		currCharacter = int.Parse(tmp.Substring(1, 2));

		// Every model starts hidden with its Animator off; setCurrChar later shows only the
		// current one.
		for (int i = 0; i < characterList.Count; i++)
		{
			characterList[i].SetActive(false);
			Animator anim = characterList[i].GetComponent<Animator>();
			if(anim != null) anim.enabled = false;
		}
			
		if (scrollController != null)
		{
			scllCtrl_script = scrollController.GetComponent<ScrollController>();
		}
		
		charmngr_script = gameObject.GetComponent<characterManager>();
		_as = GetComponent<AudioSource>();
		
		if (bottomBar != null)	bottomBar.SetActive(false);
		if (skillsPanel != null)	skillsPanel.SetActive(false);
		if (customPanel != null)	customPanel.SetActive(false);
		if (selectHand != null)	selectHand.SetActive(false);

		// Placeholder index; the first ready FixedUpdate pass replaces it through gotoCharacter.
		currID = 999;

		// Guests read ownership from locally saved data, other players from the stored
		// comma-separated list.
		if (PlayerPrefs.GetInt("guestLogin") == 1)
		{
			charPurchased = DBmanager.savedData.characterPurchased;
		}
		else
		{
			charPurchased = Ixrario.PlayerPrefs.GetStringArrayACT("CharacterPurchased", ",");
		}
		
	}
	
	
	/// <summary>
	/// Takes a one-based character number, moves the scroll to that item and refreshes the display.
	/// </summary>
	public void gotoCharacter(int idChar)
	{
		currID = idChar - 1;
		scllCtrl_script.putOnItem(currID);
		setCurrChar();
	}
	
	
	public void setCurrChar()
	{

		for (int i = 0; i < characterList.Count; i++)
		{
			characterList[i].SetActive(false);
		}

		// characterList, the manager's data arrays, charPurchased and the scroll items must share
		// the same index order.
		characterList[currID].SetActive(true);
		
		// A null entry leaves the previous text in place, so the character shown before keeps that
		// value on screen.
		if (charmngr_script._CD.array_hardcurrency[currID] != null)  price[0].text = charmngr_script._CD.array_hardcurrency[currID];
		if (charmngr_script._CD.array_softcurrency[currID] != null)  price[1].text = charmngr_script._CD.array_softcurrency[currID];
		if (charmngr_script._CD.array_ids[currID] != null)  name.text = charmngr_script._CD.array_ids[currID];
		if (charmngr_script._CD.array_skills[currID] != null)  	skills.text = charmngr_script._CD.array_skills[currID];
		if (charmngr_script._CD.array_skill1[currID] != null)  	skillSpeed.text = charmngr_script._CD.array_skill1[currID];
		if (charmngr_script._CD.array_skill2[currID] != null)  	skillPower.text = charmngr_script._CD.array_skill2[currID];
		if (charmngr_script._CD.array_skill3[currID] != null)  	skillAgility.text = charmngr_script._CD.array_skill3[currID];
		if (charmngr_script._CD.array_skill4[currID] != null)  	skillStamina.text = charmngr_script._CD.array_skill4[currID];

		// A price of "0" hides that price and its currency icon, so only the currencies on offer
		// are displayed.
		for (int i = 0; i < 2; i++)
		{
			if (price[i].text == "0")
			{
				price[i].gameObject.SetActive(false);
				currencyImg[i].gameObject.SetActive(false);
			}
			else
			{
				price[i].gameObject.SetActive(true);
				currencyImg[i].gameObject.SetActive(true);
			}
		}

		if (buyBtn != null && selectBtn != null && selected != null)
		{
			buyBtn.gameObject.SetActive(false);
			selectBtn.gameObject.SetActive(false);
			selected.gameObject.SetActive(false);
		
			// Example: currCharacter 3 with currID 2 shows only the selected marker; any other
			// index shows buy or select according to ownership.
			if (currCharacter - 1 != currID)
			{
				if (charPurchased[currID] == "0")
				{
					buyBtn.gameObject.SetActive(true);
				}
				else
				{
					selectBtn.gameObject.SetActive(true);
				}
			} 
			else 
			{
				selected.gameObject.SetActive(true);
			}
		}
	}

	
	IEnumerator doGreet()
    {
		characterList[currID].transform.rotation = Quaternion.Euler(new Vector3(0f,-180f,0f));
		yield return new WaitForSeconds(0.333f);
		characterList[currID].transform.rotation = Quaternion.Euler(new Vector3(0f,-360f,0f));
	}
	
	
	void FixedUpdate()
	{
		// Nothing runs until the scroll controller, models, manager and bottom bar exist and the
		// character ids have loaded.
		if (scllCtrl_script == null || characterList.Count == 0 || charmngr_script == null || bottomBar == null)	return;
		if (charmngr_script._CD.array_ids.Count == 0)	return;

		// First ready pass only: jump to the stored character and reveal the panels that Start
		// hid.
		if (begin)
		{
			begin = false;
			gotoCharacter(currCharacter);
			bottomBar.SetActive(true);
			if (skillsPanel != null)	skillsPanel.SetActive(true);
			if (customPanel != null)	customPanel.SetActive(true);
		}
		
		// The UI is rebuilt only when the scroll index changes, not on every physics step.
		if (currID != scllCtrl_script.minButtonNum)
		{
			currID = scllCtrl_script.minButtonNum;
			setCurrChar();
		}

	}


	//----------------------------------------------------------------------------------------- Boton de compra
	public void OnClickBuy()
	{
		// When both prices are non-zero, either balance allows the purchase; it is paid in soft
		// currency when that suffices, otherwise in hard currency.
		bool canBuy = false;
		if (price[0].text != "0")
		{
			currency = "HC";
			if (int.Parse((string)GameVariables.hardCurrencyKey) >= int.Parse(price[0].text))
			{
				canBuy = true;
			}
		}
		
		if (price[1].text != "0")
		{
			if (!canBuy) currency = "SC";
			if (int.Parse((string)GameVariables.softCurrencyKey) >= int.Parse(price[1].text))
			{
				currency = "SC";
				canBuy = true;
			}
		}

		if (canBuy) 
		{
			if(confirmPanel != null)	confirmPanel.SetActive(true);
		} 
		else 
		{
			if(messagePanel != null)	
			{
				// The flag is 1 only when the hard price decided the outcome, e.g. hard 50, soft 0
				// and too little hard currency; an unaffordable soft price sets it to 0.
				if(currency == "HC") PlayerPrefs.SetInt("showGemsPanel", 1);
				else  PlayerPrefs.SetInt("showGemsPanel", 0);
				messagePanel.SetActive(true);
			}
		}
	}
	
	public void buyYes()
	{
		if(buying) return;

		buying = true;

		if(confirmPanel != null)	confirmPanel.SetActive(false);
		if (charmngr_script == null)	return;
		
		// The soft price is used by default, and the hard price only when OnClickBuy settled on
		// HC. Example: prices of 20 hard and 300 soft with 500 soft in the balance give SC and
		// 300.
		int VCnumber = int.Parse(price[1].text);
		if(currency == "HC") VCnumber = int.Parse(price[0].text);
		
		// Guests pay locally through MyPlayFabTransac and the display is refreshed at once; other
		// players save the purchase through the character manager.
		if (PlayerPrefs.GetInt("guestLogin") == 1)
		{
			mpft_script.subtractGuestVC(currID, currency, VCnumber);

			for (int i = 0; i < charPurchased.Length; i++)
			{
				charPurchased[i] = charPurchased[i];
			}
			
			setCurrChar();
		}
		else
		{
			charmngr_script.savePlayFabPurchase(currency, currID, VCnumber);
		}
		
		if(buyParticle != null)	GameObject.Instantiate(buyParticle);
		if(_as != null && buySound != null) 
		{
		  	_as.clip = buySound;
			_as.Play();
		}

		if(selectHand != null) StartCoroutine(showHandIcon());
		
		charRotation = characterList[currID].transform.rotation;
		charRotate = true;
		
		CustomEvents.AN_CharacterPurchaseEvent("CHARACTER PURCHASE - User buy character", GameVariables.playerIdKey, name.text, currency, VCnumber.ToString());
	}

	/// <summary>
	/// Shows the hand hint after two seconds, allows buying again at that moment, and hides the
	/// hint four seconds later.
	/// </summary>
	IEnumerator showHandIcon()
	{
		yield return new WaitForSeconds(2f);
		selectHand.SetActive(true);
		buying = false;
		yield return new WaitForSeconds(4f);
		selectHand.SetActive(false);
	}

	//----------------------------------------------------------------------------------------- Boton de seleccion
	public void OnClickSelect()
	{
		// Formats the code as "A" plus two digits to match the parse in Start: 7 becomes "A07" and
		// 12 becomes "A12".
		currCharacter = currID + 1;
		string tmp;
		
		if (currCharacter > 9)
		{
			tmp = "A" + currCharacter.ToString();
		}
		else
		{
			tmp = "A0" + currCharacter.ToString();
		}

		Ixrario.PlayerPrefs.SetStringACT("multiplayerCharacter", tmp);
		// Saves the code, then reads it back into GameVariables.currentCharacterKey so that other
		// code sees the new choice.
		Ixrario.PlayerPrefs.saveACT();
		GameVariables.currentCharacterKey = Ixrario.PlayerPrefs.GetStringACT("multiplayerCharacter");

		if (selectBtn != null && selected != null)
		{
			selectBtn.gameObject.SetActive(false);
			selected.gameObject.SetActive(true);
			if(selectHand != null) selectHand.SetActive(false);
		}
		
		if(_as != null && selectSound != null) 
		{
		  	_as.clip = selectSound;
			_as.Play();
		}
		if(selectParticle != null)	GameObject.Instantiate(selectParticle);
		
		CustomEvents.AN_CharacterParamEvent("CHARACTER SELECT - User select character", GameVariables.playerIdKey, name.text);
	}

}
