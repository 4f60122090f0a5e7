/*
 * Runs a row of timed reward chests: it loads their saved state, counts each one down against
 * server time, lowers the price to open one early, and writes every change back to PlayFab user
 * data. Start collects each chest's child texts, images, animators, particles and loading panels
 * into parallel lists, so index i in every list means chest i. getPlayerChests fetches server
 * time, then continueGettingChests parses the chest JSON and calls chestInitialize per chest; once
 * the last chest is done, a single doCountdown coroutine ticks every counting chest and passes
 * expired ones to setChestReady and delayToReady. Clicks either offer payment or open the chest.
 * saveChestInPF serializes all chests and, on success, resets or readies them according to the
 * shared action string, which must be set before it runs. A checkConnection watchdog runs beside
 * each request and switches the whole row to an error look on timeout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using PlayFab;
using PlayFab.ClientModels;

public class chestManager : MonoBehaviour
{
	/// <summary>
	/// Found on the root object in Awake; used to subtract currency when paying and to show prize
	/// amounts, and skipped wherever it is null.
	/// </summary>
	private MyPlayFabTransac mpftrsnc_script;
	private PanelManager pmngr_script;

	/// <summary>
	/// The index in this array is the chest id used by every parallel list below and by the saved
	/// chest data.
	/// </summary>
	public RectTransform[] chests;
	public RectTransform blockPanel;
	public RectTransform prizePanel;
	public RectTransform messagePanel;
	public RectTransform payPanel;
	public Sprite[] currencyIcon;
	/// <summary>
	/// The chest chosen for payment or reset, kept between the click or request and the
	/// asynchronous callback that uses it.
	/// </summary>
	int _index;
	[HideInInspector]
	public bool connectionOk;
	/// <summary>
	/// Set by checkConnection on timeout so that a late GetTime reply is ignored by
	/// continueGettingChests.
	/// </summary>
	bool stopGetData;
	[HideInInspector]
	public bool stopCheckConnection;
	int connectionTime;
	/// <summary>
	/// Server time from PlayFab GetTime; the base for remaining-time math and for new start stamps.
	/// </summary>
	DateTime serverDateTime;
	bool inGame;
	float showDelay;
	/// <summary>
	/// Per-chest parallel lists, rebuilt in continueGettingChests or on a "create" save: _price is
	/// the full price, _chestPrice the current lowered price, and _duration and _timeAmount hold
	/// seconds once chestInitialize or resetChest has set them.
	/// </summary>
	List<Ixrario.chestStates> _state = new List<Ixrario.chestStates>();
	List<int> _price = new List<int>();
	List<int> _timeAmount = new List<int>();
	List<int> _chestPrice = new List<int>();
	List<int> _duration = new List<int>();
	List<string> _priceCurrency = new List<string>();
	/// <summary>
	/// Guards against starting a second doCountdown while one is already running.
	/// </summary>
	bool countingDown;
	TimeSpan timeConv;
	Color tmpColor;
	/// <summary>
	/// Raw chest JSON passed to getPlayerChests and parsed when server time arrives.
	/// </summary>
	string allChestData = string.Empty;
	[HideInInspector]
	public string action = string.Empty;
	/// <summary>
	/// UI lists filled in Start by name matching; each stays aligned with chest ids only when every
	/// chest has exactly one matching child per list.
	/// </summary>
	List<Text> priceTexts = new List<Text>();
	List<Text> timerHourTexts = new List<Text>();
	List<Text> hourTexts = new List<Text>();
	List<Text> timerMinTexts = new List<Text>();
	List<Text> minutesTexts = new List<Text>();
	List<Text> stateTexts = new List<Text>();
	List<Text> readyTexts = new List<Text>();
	List<Text> againTexts = new List<Text>();
	List<Button> chestButtons = new List<Button>();
	List<Image> currencyImg = new List<Image>();
	List<Animator> chestAnim = new List<Animator>();
	List<Animation> stateTxtAnim = new List<Animation>();
	List<ParticleSystem> fxParticles = new List<ParticleSystem>();
	List<Image> backImg = new List<Image>();
	List<Image> backChestImg = new List<Image>();
	/// <summary>
	/// Original background colours, restored by setWaitingChest(false) after the slot has been
	/// dimmed.
	/// </summary>
	List<Color> backColor = new List<Color>();
	List<RectTransform> loadingPanel = new List<RectTransform>();
	int timeRemaining;
	double timeDiff;
	int secDiff;
	int percRemaining;
	float priceDecreaser = 0.33f;
	int decreaserCent;

	void Awake()
	{
		// Hides the modal panels and shows blockPanel until setWaitingChest(false) or
		// conectErrorMsg turns it off.
		if (prizePanel != null) {
			prizePanel.gameObject.SetActive (false);
		}
		if (messagePanel != null) {
			messagePanel.gameObject.SetActive (false);
		}
		if (payPanel != null) {
			payPanel.gameObject.SetActive (false);
		}
		mpftrsnc_script = transform.root.GetComponent<MyPlayFabTransac> ();
		pmngr_script = transform.parent.GetComponentInChildren<PanelManager> ();
		if (blockPanel != null) {
			blockPanel.gameObject.SetActive (true);
		}
	}

	void Start ()
	{
		// Name checks use lower-cased substrings, so one child whose name contains several keys
		// lands in several lists.
		foreach (RectTransform chest in chests) {
			Text[] children = chest.GetComponentsInChildren<Text> (); //get all texts
			foreach (Text child in children) {
				if (child.name.ToLower ().Contains ("price")) {
					priceTexts.Add (child);
				}
				if (child.name.ToLower ().Contains ("timerhour")) {
					timerHourTexts.Add (child);
				}
				if (child.name.ToLower ().Contains ("timerminute")) {
					timerMinTexts.Add (child);
				}
				if (child.name.ToLower ().Contains ("texth")) {
					hourTexts.Add (child);
				}
				if (child.name.ToLower ().Contains ("textm")) {
					minutesTexts.Add (child);
				}
				if (child.name.ToLower ().Contains ("textready")) {
					readyTexts.Add (child);
				}
				if(child.name.ToLower().Contains("textagain")){
					againTexts.Add(child);
					// Retry texts stay hidden until conectErrorMsg shows them.
					child.gameObject.SetActive(false);
				}
				if (child.name.ToLower ().Contains ("state")) {
					stateTexts.Add (child);
					Animation aTx = child.GetComponent<Animation> ();
					if (aTx != null) {
						stateTxtAnim.Add (aTx);
						// The state text animation stays off until delayToReady enables it when
						// the chest becomes ready.
						aTx.enabled = false;
					}
				}
			}
			Button chestButton = chest.GetComponentInChildren<Button>(); //gets the button
			if(chestButton != null)
			{
				chestButtons.Add(chestButton);
			}
			Image[] images = chest.GetComponentsInChildren<Image>();
			foreach (Image img in images) {
				if (img.name.ToLower ().Contains ("currency")) {
					currencyImg.Add (img);
				}
				if (img.name.ToLower ().Contains ("chestimage")) {
					Animator anim = img.transform.GetComponent<Animator> ();
					if (anim != null) {
						// The chest wobble animator stays off until the chest is ready, and is
						// turned off again when it is opened.
						anim.enabled = false;
						chestAnim.Add (anim);
					}
				}
				if (img.name.ToLower ().Contains ("bgimage")) {
					backImg.Add (img);
					backColor.Add (img.color);
				}
				if (img.name.ToLower ().Contains ("bgchest")) {
					backChestImg.Add (img);
				}
			}
			ParticleSystem parts = chest.GetComponentInChildren<ParticleSystem> ();
			if (parts != null) {
				fxParticles.Add (parts);
				// Ready-state particles stay hidden until delayToReady shows them.
				parts.gameObject.SetActive (false);
			}
			// GetComponentsInChildren also returns the chest's own RectTransform, so the chest
			// root itself matches if its name contains the key.
			RectTransform[] loadings = chest.GetComponentsInChildren<RectTransform> ();
			foreach (RectTransform rt in loadings) {
				if (rt.name.ToLower ().Contains ("loadingpanel")) {
					loadingPanel.Add (rt);
					rt.gameObject.SetActive (false);
				}
			}	
		}
		// Holds priceDecreaser as a whole percent: 0.33 × 100 gives 33.
		decreaserCent = Mathf.RoundToInt (priceDecreaser * 100);
	}

	public void getChestData()
	{
	}

	/// <summary>
	/// Each helper returns one component of the TimeSpan as two digits. For example, 3725 s gives
	/// "01" hours, "02" minutes and "05" seconds. Hours wraps at 24, so 90000 s gives "01".
	/// </summary>
	string formatHourTime(int _time)
	{
		timeConv = TimeSpan.FromSeconds (_time);
		string timer = string.Format ("{0:D2}", timeConv.Hours);
		return timer;
	}

	string formatMinuteTime(int _time)
	{
		timeConv = TimeSpan.FromSeconds (_time);
		string timer = string.Format ("{0:D2}", timeConv.Minutes);
		return timer;
	}

	string formatSecondsTime(int _time)
	{
		timeConv = TimeSpan.FromSeconds (_time);
		string timer = string.Format ("{0:D2}", timeConv.Seconds);
		return timer;
	}

	/// <summary>
	/// Draws every counting chest first, then waits a second, then decrements, so the shown value
	/// is the one from before the tick.
	/// </summary>
	IEnumerator doCountdown()
	{
		countingDown = true;
		while (true) {
			//count each time
			for(int i=0; i<_state.Count; i++){
				if(_state[i] == Ixrario.chestStates.counting){
					if(_chestPrice[i] > 0 && !currencyImg[i].gameObject.activeSelf){
						currencyImg[i].gameObject.SetActive(true);
					}
					// Under an hour, the two slots show minutes and seconds: 1500 s shows "25" M
					// and "00" Sec, while 5400 s shows "01" H and "30" Min.
					if (((float)_timeAmount [i]/3600) < 1) {
						hourTexts [i].text = "M";
						timerHourTexts [i].text = formatMinuteTime (_timeAmount [i]);
						minutesTexts [i].text = "Sec";
						timerMinTexts [i].text = formatSecondsTime (_timeAmount [i]);				
					} else {
						hourTexts [i].text = "H";
						timerHourTexts [i].text = formatHourTime (_timeAmount [i]);
						minutesTexts [i].text = "Min";
						timerMinTexts [i].text = formatMinuteTime (_timeAmount [i]);				
					}
					// The price text is written before updatePrice runs, so a lowered price
					// appears on the next tick.
					priceTexts[i].text = _chestPrice[i].ToString();
					if(_chestPrice[i] > 0){
						updatePrice(i);
					}
				}
			}
			yield return new WaitForSeconds (1);
			//decrease remaining seconds
			for(int i=0; i<_state.Count; i++){
				if(_state[i] == Ixrario.chestStates.counting){
					_timeAmount [i]--;
					// A chest that reaches zero goes through setChestReady with a 1 s delay; that
					// call may stop this coroutine if no other chest is still counting.
					if(_timeAmount [i] <= 0){
						setChestReady(i, 1);
					}
				}
			}
		}
	}

	/// <summary>
	/// Marks the chest ready at price zero, stops the clock when no chest is counting any more, and
	/// schedules the visual switch after the delay.
	/// </summary>
	void setChestReady(int id, float delay)
	{
		_chestPrice [id] = 0;
		_state [id] = Ixrario.chestStates.ready;
		bool anyCounting = false;
		for(int i=0; i<_state.Count; i++){
			if(_state[i] == Ixrario.chestStates.counting){
				anyCounting = true;
			}
		}
		if(!anyCounting){
			countingDown = false;
			StopCoroutine("doCountdown");
		}
		// StartCoroutine by name takes a single argument, so the delay and the id travel boxed in
		// an object array; the delay must be a float for the unboxing in delayToReady.
		StartCoroutine("delayToReady",new object[]{delay, id});
	}
	
	/// <summary>
	/// After the delay, switches the slot to its ready look: it hides the timers and price, enables
	/// the button, particles and animations, and restores full colour.
	/// </summary>
	IEnumerator delayToReady(object[] parms)
	{
		float delay = (float)parms[0];
		int idChest = (int)parms[1];
		yield return new WaitForSeconds (delay);
		_timeAmount [idChest] = 0;
		if(stateTexts[idChest] != null){
			stateTexts[idChest].text = "Open!!";
			stateTexts[idChest].rectTransform.localPosition = new Vector3(0,25,0);
		}
		readyTexts [idChest].gameObject.SetActive (true);
		timerHourTexts [idChest].gameObject.SetActive (false);
		timerMinTexts [idChest].gameObject.SetActive (false);
		hourTexts [idChest].gameObject.SetActive (false);
		minutesTexts [idChest].gameObject.SetActive (false);
		priceTexts[idChest].gameObject.SetActive(false);
		chestButtons [idChest].interactable = true;
		currencyImg [idChest].gameObject.SetActive (false);
		setWaitingChest (false, idChest);
		fxParticles [idChest].gameObject.SetActive (true);
		chestAnim [idChest].enabled = true;
		stateTxtAnim [idChest].enabled = true;
	}

	/// <summary>
	/// Scales the price by the integer percent of time left. For example, price 100, duration 3600
	/// and 1800 s left gives 50 %, so the price becomes 50. Above 90 % the price is left unchanged;
	/// below 1 % it becomes price/100, so 100 becomes 1 and 50 becomes 0. _duration must be
	/// non-zero here.
	/// </summary>
	void updatePrice(int idChest)
	{
		percRemaining = _timeAmount [idChest] * 100 / _duration [idChest];
		if ((percRemaining >= 1) && (percRemaining <= 90)) {
			_chestPrice [idChest] = (percRemaining * _price [idChest]) / 100;
		} else if (percRemaining < 1) {
			_chestPrice [idChest] = (_price [idChest]/100);
		}
	}

	/// <summary>
	/// Restarts a chest from saved data after a successful save; only "automatic" chests restart,
	/// empty or inactive ones are hidden, and other modes are left untouched.
	/// </summary>
	void resetChest(int idChest)
	{
		if(_state[idChest] == Ixrario.chestStates.empty || _state[idChest] == Ixrario.chestStates.inactive){
			chests[idChest].gameObject.SetActive(false);
			return;
		}
		if(DBmanager.savedData.chests[idChest].mode == "automatic") {
			_chestPrice[idChest] = _price[idChest] = DBmanager.savedData.chests[idChest].price;
			_priceCurrency[idChest] = DBmanager.savedData.chests[idChest].priceCurrency;
			if(_chestPrice[idChest] > 0){
				stateTexts[idChest].text = "Open Now";
				stateTexts[idChest].rectTransform.localPosition = new Vector3(0,60,0);
				priceTexts [idChest].text = _price [idChest].ToString ();
				// The currency sprite is chosen by the index that GameVariables.getCurrencyId
				// returns for the currency code.
				currencyImg [idChest].sprite = currencyIcon [GameVariables.getCurrencyId (_priceCurrency [idChest])];
				currencyImg[idChest].gameObject.SetActive(true);
				priceTexts[idChest].gameObject.SetActive(true);
			}
			else {
				stateTexts[idChest].text = "Free Chest";
				stateTexts[idChest].rectTransform.localPosition = new Vector3(0,25,0);
				currencyImg[idChest].gameObject.SetActive(false);
				priceTexts[idChest].gameObject.SetActive(false);
			}
			readyTexts [idChest].gameObject.SetActive (false);
			_duration [idChest] = DBmanager.savedData.chests [idChest].duration;
			// Saved durations are in hours, so 4 becomes 14400 s, and the timer starts full.
			_duration[idChest] *= 3600;
			_timeAmount [idChest] = _duration [idChest];
			chestButtons [idChest].interactable = true;
			timerHourTexts [idChest].gameObject.SetActive (true);
			timerMinTexts [idChest].gameObject.SetActive (true);
			hourTexts [idChest].gameObject.SetActive (true);
			minutesTexts [idChest].gameObject.SetActive (true);
			fxParticles [idChest].gameObject.SetActive (false);
			setWaitingChest (false, idChest);
			_state [idChest] = Ixrario.chestStates.counting;
			if(!countingDown){
				StartCoroutine("doCountdown", "dc");
			}
		}
	}

	/// <summary>
	/// Blanks a slot's texts and dims it through setWaitingChest(true) while a request is pending;
	/// a chest saved as inactive is hidden instead.
	/// </summary>
	public void cleanGUI(int idChest)
	{
		if(DBmanager.savedData.chests[idChest].state == Ixrario.chestStates.inactive){
			chests[idChest].gameObject.SetActive(false);
			return;
		}
		priceTexts[idChest].text = string.Empty;
		timerHourTexts[idChest].text = string.Empty;
		timerMinTexts[idChest].text = string.Empty;
		hourTexts[idChest].text = string.Empty;
		minutesTexts[idChest].text = string.Empty;
		stateTexts[idChest].text = string.Empty;
		stateTexts[idChest].rectTransform.localPosition = new Vector3(0,60,0);
		readyTexts[idChest].gameObject.SetActive(false);
		currencyImg [idChest].gameObject.SetActive (false);
		setWaitingChest (true, idChest);
	}

	/// <summary>
	/// With wait true, the background turns 60 % black, texts drop to alpha 0.1 and the chest image
	/// to 0.6; with wait false, the original colours and full alpha come back.
	/// </summary>
	void setWaitingChest(bool wait, int idChest)
	{
		float alpha = 1;
		if(!wait){
			backImg[idChest].color = new Color(backColor[idChest].r, backColor[idChest].g, backColor[idChest].b, 1);
			backChestImg[idChest].gameObject.SetActive(true);
		}
		else{
			backImg[idChest].color = new Color(0,0,0,0.6f);
			backChestImg[idChest].gameObject.SetActive(false);
			alpha = 0.1f;
		}
		tmpColor = priceTexts[idChest].color;
		tmpColor.a = alpha;
		priceTexts[idChest].color = tmpColor;
		tmpColor = timerHourTexts[idChest].color;
		tmpColor.a = alpha;
		timerHourTexts[idChest].color = tmpColor;
		tmpColor = timerMinTexts[idChest].color;
		tmpColor.a = alpha;
		timerMinTexts[idChest].color = tmpColor;
		tmpColor = hourTexts[idChest].color;
		tmpColor.a = alpha;
		hourTexts[idChest].color = tmpColor;
		tmpColor = minutesTexts[idChest].color;
		tmpColor.a = alpha;
		minutesTexts[idChest].color = tmpColor;
		tmpColor = readyTexts[idChest].color;
		tmpColor.a = alpha;
		readyTexts[idChest].color = tmpColor;
		tmpColor = stateTexts[idChest].color;
		tmpColor.a = alpha;
		stateTexts[idChest].color = tmpColor;
		tmpColor = chestAnim[idChest].GetComponent<Image>().color;
		tmpColor.a = (alpha + 0.5f);
		chestAnim[idChest].GetComponent<Image>().color = tmpColor;
		// Guests never see the loading panel, and blockPanel is left as it is for them.
		if(PlayerPrefs.GetInt("guestLogin") == 1){
			loadingPanel[idChest].gameObject.SetActive(false);
		}
		else{
			if (blockPanel != null) {
				blockPanel.gameObject.SetActive (wait);
			}
			loadingPanel[idChest].gameObject.SetActive(wait);
		}
	}

	/// <summary>
	/// The state string must name a chestStates member or Enum.Parse throws. Remaining time is
	/// duration × 3600 minus the rounded seconds from the start stamp to server time; for example,
	/// duration "4" started 3600 s ago leaves 10800 s.
	/// </summary>
	void chestInitialize(int id, string state, string started, string duration, string priceCurrency, string price,  float delay)
	{
		_state [id] = (Ixrario.chestStates)Enum.Parse (typeof(Ixrario.chestStates), state);
		bool ready = (state == Ixrario.chestStates.ready.ToString ()) ? true : false;
		Debug.Log ("<- cofre: " + id + " -" + state + " -" + started + " -" + price + " -" + duration);
		// The final-chest block at the end is not reached for a hidden chest, so the clock is
		// started here when the last chest is empty or inactive.
		if(_state[id] == Ixrario.chestStates.empty || _state[id] == Ixrario.chestStates.inactive){
			chests[id].gameObject.SetActive(false);
			if (id == chests.Length - 1 && _state.Contains (Ixrario.chestStates.counting) && !countingDown) { //last one - the clock for the others
				StartCoroutine ("doCountdown", "dc");
			}
			return;
		}
		// Parsed with the current culture, which matches start stamps written with
		// serverDateTime.ToString() in saveChestInPF.
		DateTime startDate = DateTime.Parse (started);
		_duration[id] = int.Parse (duration);
		_duration [id] *= 3600;
		timeDiff = (serverDateTime - startDate).TotalSeconds;
		secDiff = Mathf.RoundToInt((float)timeDiff);
		timeRemaining = _duration [id] - secDiff;
		if(_state[id] == Ixrario.chestStates.counting || _state[id] == Ixrario.chestStates.ready){
			// A chest whose time has run out, or that is stored as ready, goes to the ready look
			// after the caller's show delay.
			if(timeRemaining <= 0 || _state[id] == Ixrario.chestStates.ready){
				ready = true;
				setChestReady(id, delay);
			}
		}
		_price[id] = int.Parse(price);
		_priceCurrency[id] = priceCurrency;
		if (!ready) {
			readyTexts [id].gameObject.SetActive (false);
			_timeAmount [id] = timeRemaining;
			if(_price [id] > 0){
				stateTexts[id].text = "Open Now";
				priceCurrency = _priceCurrency [id];
				currencyImg [id].sprite = currencyIcon [GameVariables.getCurrencyId (priceCurrency)];
				// Starts from the full price and is lowered at once by updatePrice to match the
				// time left.
				_chestPrice [id] = _price [id];
				updatePrice (id);
			}
			else{
				stateTexts[id].text = "Free Chest";
				stateTexts[id].rectTransform.localPosition = new Vector3(0,25,0);
				priceTexts[id].gameObject.SetActive(false);
				currencyImg[id].gameObject.SetActive(false);
			}
			setWaitingChest (false, id);
		}
		// The clock starts only after the last chest has been read, so every state is known before
		// the first tick.
		if (id == chests.Length - 1) { //last one - execute this section
			bool anyCounting = false; //check if any chest is counting to execute the clock coroutine
			for (int i = 0; i < _state.Count; i++) {
				if (_state [i] == Ixrario.chestStates.counting) {
					anyCounting = true;
				}
			}
			if (anyCounting && !countingDown) {
				StartCoroutine ("doCountdown", "dc");
			}
		}
	}

	/// <summary>
	/// Guests are sent to the register panel. Otherwise, the chest id is the last character of the
	/// clicked button's parent name, so "Chest2" gives 2, and only ids 0 to 9 can be read.
	/// </summary>
	public void onClickChestButton()
	{
		if (PlayerPrefs.GetInt ("guestLogin") == 1) {
			if (pmngr_script != null && pmngr_script.registerPanel != null) {
				pmngr_script.registerPanel.gameObject.SetActive (true);
				registerPanel rgstPan = pmngr_script.registerPanel.GetComponentInChildren<registerPanel> ();
				if (rgstPan != null) {
					rgstPan.setGUI ("ixrario");
				}
			}
			return;
		}
		if(prizePanel == null || _timeAmount.Count == 0) return;
		string namePar = UnityEngine.EventSystems.EventSystem.current
			.currentSelectedGameObject.transform.parent.name;
		int idChest = int.Parse (namePar.Substring (namePar.Length - 1, 1));
		// Time left means the chest is still counting; a paid chest can be opened early if the
		// balance covers the current lowered price, and free chests ignore the click.
		if(_timeAmount[idChest] > 0){
			//chest is counting, check if can pay to open it 
			if(_price[idChest] == 0){ //it's a free chest
				return;
			}
			bool canPay = false;
			if(_priceCurrency[idChest] == "HC" && int.Parse((string)GameVariables.hardCurrencyKey) >= _chestPrice[idChest]){
				canPay = true;
			}
			if(_priceCurrency[idChest] == "SC" && int.Parse((string)GameVariables.softCurrencyKey) >= _chestPrice[idChest]){
				canPay = true;
			}
			if(canPay){
				// Remembered so that payButton charges and saves the same chest after the pay
				// panel confirms.
				_index = idChest;
				if(payPanel != null){
					payPanel.gameObject.SetActive(true);
				}
			}
			else{
				if(messagePanel != null){
					messagePanel.gameObject.SetActive(true);
				}
			}
			return;
		}
		// Opening path: it disables the button, resets the animations to their rest pose, hides
		// every chest's particles, shows the prize panel and dims the slot.
		chestButtons[idChest].interactable = false;
		timerHourTexts [idChest].text = string.Empty;
		timerMinTexts [idChest].text = string.Empty;
		chestAnim [idChest].enabled = false;
		chestAnim [idChest].transform.GetComponent<RectTransform> ().rotation = Quaternion.Euler (new Vector3 (0, 0, 0));
		stateTxtAnim[idChest].enabled = false;
		stateTxtAnim[idChest].transform.GetComponent<RectTransform> ().localScale = new Vector3 (1, 1, 1);
		for(int i=0; i<fxParticles.Count; i++){
			fxParticles [i].gameObject.SetActive (false);
		}
		if(prizePanel != null){
			prizePanel.gameObject.SetActive(true);
		}
		prizePanel.GetComponent<prizeGui> ().showPrize (idChest, this);
		backImg[idChest].color = new Color(0,0,0,0.6f);
		cleanGUI (idChest);
		//send AN tracking event
		MusicManager.pauseMusic ();
		CustomEvents.AN_UserOpenChestEvent ("OPEN A CHEST - User open a chest", 
			GameVariables.playerIdKey,(idChest+1).ToString ());
	}

	/// <summary>
	/// Charges the current lowered price in the chest's currency, then saves with action "pay"; the
	/// success callback moves the chest to ready.
	/// </summary>
	public void payButton()
	{
		if(mpftrsnc_script != null){
			mpftrsnc_script.subtractUserVC(_priceCurrency[_index], _chestPrice[_index]);
		}
		cleanGUI (_index);
		action = "pay";
		saveChestInPF (_index);
	}

	public void onClickExit()
	{
		SceneManager.LoadScene("Character_Selection");
	}

	/// <summary>
	/// Starts the server-time request and a 20 s watchdog, then stores the data that
	/// continueGettingChests reads when the time arrives.
	/// </summary>
	public void getPlayerChests(string allData, bool isInGame, float delay)
	{
		GetTimeRequest request = new GetTimeRequest ();
		PlayFabClientAPI.GetTime(request, continueGettingChests, getDataError);
		doCheckConnection (20);
		allChestData = allData;
		inGame = isInGame;
		showDelay = delay;
	}

	/// <summary>
	/// Ignores a reply that comes after a watchdog timeout. Otherwise it rebuilds the state lists
	/// with one entry per chest in the JSON and sets up each slot from the server time.
	/// </summary>
	void continueGettingChests(GetTimeResult result)
	{
		Debug.Log ("-- Leyendo Cofres del Player --");
		if(stopGetData){
			Debug.Log("--BREAK! conexion lenta--");
			return;
		}
		connectionOk = true;
		serverDateTime = result.Time;
		var dict = Json.Deserialize(allChestData) as Dictionary<string, object>;
		List<object> chestsList = dict ["chests"] as List<object>;
		int idChest = 0;
		_state.Clear();
		_price.Clear();
		_timeAmount.Clear();
		_chestPrice.Clear();
		_duration.Clear();
		_priceCurrency.Clear();
		foreach(object _chest in chestsList){
			// Chests beyond the number of buttons found in Start are ignored.
			if(idChest > (chestButtons.Count - 1)){
				break;
			}
			// Placeholder entries are appended first so chestInitialize can write to index
			// idChest.
			_state.Add(Ixrario.chestStates.empty);
			_price.Add(0);
			_timeAmount.Add(0);
			_chestPrice.Add(0);
			_duration.Add(0);
			_priceCurrency.Add("SC");
			Dictionary<string, object> chest = (Dictionary<string, object>)_chest;
			string state = string.Empty;
			string started = string.Empty;
			// In game, state and start come from the local saved data; otherwise they come from
			// the JSON and are copied into the saved data. The JSON fields must be strings,
			// matching how saveChestInPF writes them.
			if(inGame){
				state = DBmanager.savedData.chests[idChest].state.ToString();
				started = DBmanager.savedData.chests[idChest].timeStarted;
			}
			else{
				state = chest["state"] as string;
				started = chest["timeStarted"] as string;
				DBmanager.savedData.chests[idChest].state = (Ixrario.chestStates)Enum.Parse (typeof(Ixrario.chestStates), state);
				DBmanager.savedData.chests[idChest].timeStarted = started;
			}
			cleanGUI(idChest);
			chestInitialize(idChest, state, started, chest["duration"] as string, 
				chest["priceCurrency"] as string, chest["price"] as string, showDelay);
			idChest++;
		}
	}

	/// <summary>
	/// Fetches fresh server time with a 10 s watchdog, then saves using the current action;
	/// updateCofreState sets that action to "reset".
	/// </summary>
	public void getPlayFabTimeAndReset(int idChest)
	{
		_index = idChest;
		GetTimeRequest request = new GetTimeRequest ();
		PlayFabClientAPI.GetTime(request, onGetTime, getDataError);
		doCheckConnection (10);
	}

	void onGetTime(GetTimeResult result)
	{
		// Ends this watchdog; saveChestInPF starts a new one for the save request.
		stopCheckConnection = true;
		serverDateTime = result.Time;
		saveChestInPF (_index);
	}

	void getDataError(PlayFabError error)
	{
		Debug.Log ("- Got error getting titleData: " + error.ErrorMessage);
		conectErrorMsg ();
	}

	/// <summary>
	/// Saves the chest in Player Field.
	/// </summary>
	/// <param name="idChest">Index of chest or, if 99, all of them.
	/// create, reset, pay</param>
	void saveChestInPF(int idChest)
	{
		// Builds the complete chest list from DBmanager.savedData for every chest, whatever
		// idChest is; only state, start stamp and local lists depend on action. An idChest of 99
		// means all chests.
		Debug.Log("-- Guardando Cofres en el Player --");
		doCheckConnection (10);
		// "create" empties the lists so the loop below can append one entry per chest; "reset" and
		// "pay" write existing indexes, so the lists must already hold one entry per saved chest.
		if (action == "create") {
			//clean list counters
			_state.Clear ();
			_price.Clear ();
			_timeAmount.Clear ();
			_chestPrice.Clear ();
			_duration.Clear ();
			_priceCurrency.Clear ();
		}
		Dictionary<string, object> chestsData = new Dictionary<string, object> ();
		List<object> chestsList = new List<object>(); //all chest data in list
		for (int i = 0; i < DBmanager.savedData.chests.Count; i++) {
			//every chest data in a dictionary
			Dictionary<string, string> chestDic = new Dictionary<string, string> ();
			chestDic.Add ("chestId", DBmanager.savedData.chests [i].idChest);
			chestDic.Add ("title", DBmanager.savedData.chests [i].title);
			chestDic.Add ("duration", DBmanager.savedData.chests [i].duration.ToString ());
			chestDic.Add ("price", DBmanager.savedData.chests [i].price.ToString ());
			chestDic.Add ("priceCurrency", DBmanager.savedData.chests [i].priceCurrency.ToString ());
			chestDic.Add ("mode", DBmanager.savedData.chests [i].mode);
			// Default start stamp kept for chests that are not started here, such as empty,
			// inactive or manual ones.
			string starTime = "01/01/0001 00:00:00";
			if (action == "create" || action == "reset") {
				if (DBmanager.savedData.chests [i].state == Ixrario.chestStates.inactive) {
					if (action == "reset") {
						_state [i] = Ixrario.chestStates.inactive;
					} else {
						_state.Add (Ixrario.chestStates.inactive);
					}
				}
				else if (DBmanager.savedData.chests [i].state == Ixrario.chestStates.empty) {
					if (action == "reset") {
						_state [i] = Ixrario.chestStates.empty;
					} else {
						_state.Add (Ixrario.chestStates.empty);
					}
				}
				else if (DBmanager.savedData.chests [i].mode == "automatic") {
					if (action == "create") {
						starTime = serverDateTime.ToString ();
						DBmanager.savedData.chests [i].timeStarted = starTime.ToString ();
						DBmanager.savedData.chests [i].state = Ixrario.chestStates.counting;
						_state.Add (Ixrario.chestStates.active);
					} else if (idChest == i) {
						starTime = serverDateTime.ToString ();
						DBmanager.savedData.chests [i].timeStarted = starTime.ToString ();
						DBmanager.savedData.chests [i].state = Ixrario.chestStates.counting;
						_state [i] = Ixrario.chestStates.active;
					} else {
						starTime = DBmanager.savedData.chests [i].timeStarted;
					}
				}
				else if (DBmanager.savedData.chests [i].mode == "manual") {
					DBmanager.savedData.chests [i].state = Ixrario.chestStates.empty;
					if (action == "reset") {
						_state [i] = Ixrario.chestStates.empty;
					} else {
						_state.Add (Ixrario.chestStates.empty);
					}
				}
			}
			// The paid chest is saved as ready and marked opened locally; every other chest keeps
			// its stored start and state.
			if(action == "pay"){
				if(idChest == i){
					DBmanager.savedData.chests [i].state = Ixrario.chestStates.ready;
					_state [i] = Ixrario.chestStates.opened;
				}
				else{
					starTime = DBmanager.savedData.chests [i].timeStarted;
					_state[i] = DBmanager.savedData.chests[i].state;
				}
			}
			chestDic.Add ("timeStarted", starTime);
			chestDic.Add ("state", DBmanager.savedData.chests [i].state.ToString());
			chestsList.Add (chestDic);
			// Durations are appended as stored, in hours; resetChest later replaces them with
			// seconds for automatic chests.
			if (action == "create") {
				_price.Add (DBmanager.savedData.chests [i].price);
				_timeAmount.Add (DBmanager.savedData.chests [i].duration);
				_chestPrice.Add (DBmanager.savedData.chests [i].price);
				_duration.Add (DBmanager.savedData.chests [i].duration);
				_priceCurrency.Add (DBmanager.savedData.chests [i].priceCurrency);
			}
		}
		chestsData.Add ("chests", chestsList);
		string jsonData = Json.Serialize (chestsData);
		// playerChestData is only filled when it is still empty.
		if (GameVariables.playerChestData == string.Empty) {
			GameVariables.playerChestData = jsonData;
		}
		UpdateUserDataRequest request = new UpdateUserDataRequest() {
			Data = new Dictionary<string, string>() {
					{"chests", jsonData}
				},
			Permission = UserDataPermission.Public
		};
		// On success, create and reset restart the chest through resetChest (or all chests when
		// idChest is 99), and pay logs a tracking event and readies the chest after 1 s; the
		// watchdog then stops.
		PlayFabClientAPI.UpdateUserData(request, result => {
			if (action == "create" || action == "reset") {
				if (idChest != 99) {
					resetChest (idChest);
				} else {
					for (int i=0; i < DBmanager.savedData.chests.Count; i++) {
						resetChest (i);
					}
				}
			} else if (action == "pay") {
				//send AN tracking event
				CustomEvents.AN_UserPayChestEvent ("PAY A CHEST - User paid a chest",
					GameVariables.playerIdKey,(idChest + 1).ToString (),
					_priceCurrency [idChest], _chestPrice [idChest].ToString ());				
				setChestReady (idChest, 1);
			}			
			stopCheckConnection = true;
			return;
		}, error => {
			Debug.Log("Got error saving user data");
			conectErrorMsg ();
			return;
		});
	}

	/// <summary>
	/// When there is no connection error, it shows the prizes on the top bar and resets the chest
	/// using fresh server time; otherwise it shows the error look.
	/// </summary>
	public void updateCofreState(int idChest, bool conexError)
	{
		if (!conexError) {
			StartCoroutine (showPrizeOnTopbar (idChest));
			this.action = "reset";
			getPlayFabTimeAndReset(idChest);
		}
		else {
			conectErrorMsg ();
		}
	}

	/// <summary>
	/// Shows prizes from last to first, one per second; three prizes show indexes 2, 1 and 0, then
	/// the music resumes. Amounts are stored as strings and parsed to int.
	/// </summary>
	IEnumerator showPrizeOnTopbar(int idChest)
	{
		if (mpftrsnc_script == null) {
			yield break;
		}
		yield return new WaitForSeconds (0.5f);
		int idPrizes = DBmanager.savedData.chests [idChest].prizeType.Count;
		while (true) {
			mpftrsnc_script.showAddCurrency (DBmanager.savedData.chests [idChest].prizeType [idPrizes - 1],
				int.Parse (DBmanager.savedData.chests [idChest].prizeAmount [idPrizes - 1]));
			yield return new WaitForSeconds (1.0f);
			idPrizes--;
			if (idPrizes <= 0) {
				MusicManager.resumeMusic ();
				yield break;
			}
		}
	}

	/// <summary>
	/// Clears every flag and restarts the single watchdog, so a new request replaces any watchdog
	/// already running.
	/// </summary>
	public void doCheckConnection(float delay)
	{
		connectionTime = 0;
		connectionOk = stopCheckConnection = stopGetData = false;
		StopCoroutine("checkConnection");
		StartCoroutine("checkConnection", delay);
	}

	/// <summary>
	/// Checks once per second. With delay 10 and neither flag set, the error is raised after about
	/// 10 s and late data is then ignored.
	/// </summary>
	IEnumerator checkConnection(float delay)
	{
		while(true){
			if(stopCheckConnection){
				yield break;
			}
			if(connectionOk){
				Debug.Log ("** Conection Ok **");
				yield break;
			}
			else if(connectionTime >= delay){
				Debug.Log ("* Conection Error (time out)");
				stopGetData = true;
				conectErrorMsg();
				yield break;
			}
			yield return new WaitForSeconds(1);
			connectionTime++;
		}
	}

	/// <summary>
	/// Stops the watchdog and disables every chest, showing retry text. cleanGUI turns the loading
	/// and block panels on, so they are hidden again afterwards.
	/// </summary>
	void conectErrorMsg()
	{
		stopCheckConnection = true;
		for(int i=0; i<chests.Length; i++){
			againTexts[i].gameObject.SetActive(true);
			cleanGUI(i);
			chestButtons[i].interactable = false;
			chestAnim[i].enabled = false;
			timerHourTexts[i].gameObject.SetActive(false);
			timerMinTexts[i].gameObject.SetActive(false);
			hourTexts[i].gameObject.SetActive(false);
			minutesTexts[i].gameObject.SetActive(false);
			loadingPanel[i].gameObject.SetActive(false);
		}
		if (blockPanel != null) {
			blockPanel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// On regaining focus, subtracts the seconds stored under "diffSeconds" from every timer; any
	/// counting chest that drops to zero or below becomes ready on the next countdown tick.
	/// </summary>
	void OnApplicationFocus(bool focusStatus)
	{
		if(focusStatus && PlayerPrefs.HasKey("diffSeconds") && PlayerPrefs.GetInt("diffSeconds") > 0){
			for(int i=0; i<_timeAmount.Count; i++){
				_timeAmount[i] -= PlayerPrefs.GetInt("diffSeconds");
			}
		}
	}
}
