/*
 * Matches the player with an online rival before an event: title data supply the event's rival
 * list, a coroutine cycles faces and names on screen, then one rival is picked at random, their
 * user data are fetched and stored, and the event scene loads. The steps run Awake,
 * titleDataResult, spinFaces, getUserDataPF, OnGetUserData, back to spinFaces, then startScene.
 * They share timeTotal, the clock FixedUpdate advances, and the flags reading and stop, which
 * limit the pick to one request and end the cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PlayFab;
using PlayFab.ClientModels;
using Ixrario;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.MiniJSON;
using PlayerPrefs = Ixrario.PlayerPrefs;

public class lobbyPseudo : MonoBehaviour {

	public List<Sprite> charFaces_list = new List<Sprite>();
	private float timeTotal;
    private float timeSearching;
	/// <summary>
	/// These three lists are parallel: entry n of each holds one rival's id, name and record.
	/// </summary>
	private List <string>idPF_Array = new List<string>();
	private List <string>name_Array = new List<string>();
    private List <string>record_Array = new List<string>();//records at leaderboard
    private List <string>bestOpp_list = new List<string>();
	private int index;
	private int indexFaces;
	public GameObject loadingPanel;
	public GameObject VsText;
    public Text messageTXT;
    public RectTransform title100m;
    public RectTransform title110m;
	private int indexResult;
	private AudioSource _as;
	private bool stop;
	private bool reading;
    private string eventId = string.Empty;
    private int idCurrentMultipList;
    private float timeStop = 4;
    private string oppSelected = string.Empty;
    private bool connectionOk;
    private int recordCharacter = 1;

    private float delay = 0.001f;
    private Animation _animPanel;
    private Animation _animText;
    /// <summary>
    /// Drawn uniformly by index, so repeats act as weights: 1 and 2 each have 3 chances in 13, 3
    /// has 2, and 4 to 8 one each.
    /// </summary>
    private string[] percArray = {"1","1","1","2","2","2","3","3","4","5","6","7","8"};//percent for grater oponents
    private System.Random  rndOpp = new System.Random();

	public Sprite[] stars;//imgs...

	[SpaceAttribute(2)]
	[HeaderAttribute("[ PLAYER 1 ]")]
	public GameObject player1Panel;
	public Image imgPlayer1;
	public Text namePlayer1;
	public Text xpPlayer1;
	public Image user1Star;//img...

	[HeaderAttribute("[ PLAYER 2 ]")]
	[SpaceAttribute(2)]
	public GameObject player2Panel;
	public Image imgPlayer2;
	public Text namePlayer2;
	public Image imgXp2;
	public Text xpPlayer2;
	public Image user2Star;//img...

    private void Awake()
    {
        GetTitleDataRequest request = new GetTitleDataRequest();
        PlayFabClientAPI.GetTitleData(request, titleDataResult, titleDataError);
    }

    // Use this for initialization
    void Start ()
	{ 
        eventId = PlayerPrefs.GetStringACT("multipEventId");
		// Reads the second and third characters of the key as a number and subtracts one for a
		// zero-based face index: "03" there gives index 2.
		int idc = int.Parse(GameVariables.currentCharacterKey.Substring(1, 2));
		idc--;
		if (imgPlayer1 != null) {
			imgPlayer1.sprite = charFaces_list [idc];
		}

		if (namePlayer1 != null) {
			namePlayer1.text = GameVariables.playerNameKey;
		}

		if (xpPlayer1 != null) {
			xpPlayer1.text = GameVariables.levelKey;
		}
		// Star tier by level: 20 or more gives stars[2], 10 to 19 stars[1], lower stars[0]; level
		// 15 picks stars[1].
		if (user1Star != null) {
			if (int.Parse (GameVariables.levelKey) >= 20) {
				user1Star.sprite = stars [2];
			} else if (int.Parse (GameVariables.levelKey) >= 10) {
				user1Star.sprite = stars [1];
			} else {
				user1Star.sprite = stars [0];
			}
		}

		if (imgPlayer2 != null) {
			imgPlayer2.enabled = false;
		}
		if (namePlayer2 != null) {
			namePlayer2.text = "connecting...";
		}
		if (xpPlayer2 != null) {
			xpPlayer2.enabled = false;
		}

		if(imgXp2 != null)
			imgXp2.enabled = false;

		_as = GetComponent<AudioSource> ();

		if (player2Panel != null) {
			_animPanel = player2Panel.GetComponent<Animation> ();
		}
		if (VsText != null) {
			_animText = VsText.GetComponent<Animation> ();
		}

		if(loadingPanel != null)
			loadingPanel.SetActive(true);

        messageTXT.text = string.Empty;

        if (title100m != null)
            title100m.gameObject.SetActive(false);
        
        if (title110m != null)
            title110m.gameObject.SetActive(false);

        if (eventId == "1") {
            if (title100m != null)
                title100m.gameObject.SetActive(true);
        }
        if (eventId == "2") {
            if (title110m != null)
                title110m.gameObject.SetActive(true);
        }

        recordCharacter = 1;

        // The int overload excludes 8, so the rival is picked after 4 to 7 seconds of timeTotal.
        timeStop = Random.Range(4,8);
	}

	/// <summary>
	/// Started only when bestOpp_list has entries, and every candidate also went into name_Array,
	/// so the name list is non-empty here.
	/// </summary>
	IEnumerator spinFaces()
	{

		yield return new WaitForSeconds(1);

		if(imgPlayer2 != null)
		{
			imgPlayer2.enabled = true;
		}
		if(loadingPanel != null)
			loadingPanel.SetActive(false);

		while(true)
		{
			_as.Play();

			if(imgPlayer2 != null)
				imgPlayer2.sprite = charFaces_list[indexFaces];//replace with images char
			if(namePlayer2 != null)
				namePlayer2.text = name_Array[index];

			// stop is set by OnGetUserData; this branch then shows the chosen rival and hands over
			// to startScene.
			if(stop)
			{
				for(int i =0; i < name_Array.Count; i++)
				{
					if(idPF_Array[i] == oppSelected)
					{
						if(namePlayer2 != null)
						namePlayer2.text = name_Array[i];				
						PlayerPrefs.SetStringACT("oppMultipName", namePlayer2.text);
					}
				}

				if(imgPlayer2 != null)
					imgPlayer2.sprite = charFaces_list [recordCharacter];

                if(xpPlayer2 != null)
                    xpPlayer2.enabled = true;
                //declare winner
                StartCoroutine("startScene", "ss");

				break;
			}else{
                // Once timeTotal reaches timeStop, reading keeps the request to a single call
                // while the cycle runs on until its reply sets stop.
                if (timeTotal >= timeStop && !reading) {
					reading = true;
					indexResult = index;
					if(_as != null)
						_as.Stop();

                    getUserDataPF();
				}
			}
			// Starting at 0.001 s and rising by 0.005 s per step, the wait stops growing after 70
			// steps at 0.351 s.
			yield return new WaitForSeconds(delay);
			if (delay < .35f) {
				delay += .005f;
			}
			index++;
			if(index >= name_Array.Count - 1)
			{
				index = 0;
			}

			indexFaces++;
			if(indexFaces >= charFaces_list.Count)
			{
				indexFaces = 0;
			}

		}

	}

    /// <summary>
    /// Waits two seconds, then loads the event scene: eventId "2" loads SceneEvent2Campaign.
    /// </summary>
    IEnumerator startScene()
    {
        yield return new WaitForSeconds(2);
        SceneManager.LoadScene ("SceneEvent" + eventId + "Campaign");
    }

	public void toMainMenu()
	{
		// Both coroutines were started by name, which is what lets StopCoroutine with a string
		// stop them.
		StopCoroutine ("spinFaces");
        StopCoroutine ("startScene");
        SceneManager.LoadScene (GameVariables.sceneMainMenuKey);
		// Disabling the component halts FixedUpdate, so the timeout cannot call this again before
		// the scene changes.
		this.enabled = false;

	}

	/// <summary>
	/// Without a title data reply, a rival in it, or the rival's data, a warning appears after 10
	/// seconds and the scene returns to the main menu after 15.
	/// </summary>
	void FixedUpdate()
	{
		if(!stop)
		{
            // connectionOk stays false until a reply yields candidates, and goes false again on
            // any PlayFab error, including the rival's user data request.
            if (!connectionOk) {
                if (timeTotal > 10) {
                    messageTXT.text = "check your WIFI connection and try again...";                
                }
                if (timeTotal > 15) {
                    toMainMenu();                
                }
            }

			timeTotal += Time.fixedDeltaTime;
		}
	}

    void titleDataResult(GetTitleDataResult result)
	{
        connectionOk = true;
        messageTXT.text = string.Empty;


        // Only keys whose lowercase form contains mp_event, the event id and _list1 are read; each
        // match clears the lists, so with several matches the last one's entries remain.
        foreach (var kvp in result.Data)
        {
            //------------------------the current event
            if (kvp.Key.ToLower().Contains("mp_event"+eventId+"_list1"))
			{
				// Rivals are separated by ';', each split below on ',' into id, name and an
				// optional record.
				string[] items = kvp.Value.Split(";"[0]);

				idPF_Array.Clear();
				name_Array.Clear();
                record_Array.Clear();

                int i = 0;
                int count = 0;
                bestOpp_list.Clear();
				for(;i < items.Length; i++)
				{
					var fields = items[i].Split(","[0]);
                    // Empty ids and the logged-in player's own id are left out of every list.
                    if (fields[0] != string.Empty && fields[0] != GameVariables.playerIdKey)//not null and not equal a logged user
                    {
						idPF_Array.Add (fields[0]);
						name_Array.Add (fields[1]);
                        if (fields.Length > 2) {
                            if (eventId == "1") {
                                // While the player's record for this event is still 9999 or the
                                // text RecordEvent1, candidates come from the last 16 positions of
                                // the raw list: with 40 items, positions 24 to 39.
                                if (GameVariables.recordEvent [0] == (ObscuredString)"9999" || GameVariables.recordEvent [0] == (ObscuredString)"RecordEvent1") {
                                    if(i > items.Length - 17)//case first to play
                                        bestOpp_list.Add (fields [0]);                                    
                                }
                            }

                            if (eventId == "2") {
                                if (GameVariables.recordEvent [1] == (ObscuredString)"9999" || GameVariables.recordEvent [1] == (ObscuredString)"RecordEvent2") {
                                    if(i > items.Length - 17)//case first to play
                                        bestOpp_list.Add (fields [0]);
                                }
                            }
                        }
                        // A missing record becomes "0", keeping record_Array aligned with the
                        // other two lists.
                        record_Array.Add (fields.Length > 2 ? fields[2] : "0");
						count++;
					}
				}
                // Fallback when the first-play rule found no one: score is the player's last time
                // for this event, or 99 if none is saved.
                if (bestOpp_list.Count == 0)
                {
                    float score;
                    // Reads Unity's own PlayerPrefs directly, not the Ixrario one the alias refers
                    // to elsewhere here.
                    if(UnityEngine.PlayerPrefs.HasKey("lastScoreEvent"+eventId))
                        score = UnityEngine.PlayerPrefs.GetFloat("lastScoreEvent"+eventId);
                    else
                        score = 99;

                    //return list of users with record best then player
                    int added = 0;
                    for (int i2 = 0; i2 < record_Array.Count; i2++)
                    {
                        // Takes at most the first 15 rivals whose record is greater than score:
                        // with score 12.4, records 11.9, 12.8 and 13.0 give the last two.
                        if (score < float.Parse(record_Array[i2]) && added < 15)
                        {
                            bestOpp_list.Add(idPF_Array[i2]);
                            added++;
                        }
                    }

                    //control variable to final list
                    if (added == 0)
                    {
                        for (int i2 = 0; i2 < record_Array.Count; i2++)
                        {
                            // If none qualified, the last 15 entries are taken: an index above
                            // Count minus 16 means Count-15 through Count-1.
                            if(i2 > record_Array.Count - 16)
                                bestOpp_list.Add(idPF_Array[i2]);
                        }
                    }
                }
			}
		}

		// An empty candidate list leaves connectionOk false, so FixedUpdate shows the warning and
		// returns to the main menu.
		if(bestOpp_list.Count > 0)
            StartCoroutine("spinFaces", "sp");
        else
            connectionOk = false;
	}

    void titleDataError(PlayFabError error)
    {
		Debug.Log("- Got error getting titleData: " +  error.ErrorMessage);
        connectionOk = false;
    }

    void getUserDataPF()
    {
        oppSelected = string.Empty;
        if (bestOpp_list.Count > 0)
        {			
            int numberOpp = rndOpp.Next(0, bestOpp_list.Count);
            oppSelected = bestOpp_list [numberOpp];
        }
        else 
        {
            oppSelected = idPF_Array [index];
        }

		Debug.Log("-idPF2: "+oppSelected);
        PlayerPrefs.SetStringACT("lastOppMP", oppSelected);

        var request = new GetUserDataRequest()
        {
            PlayFabId = oppSelected
        };

        // Failures go to titleDataError, and since reading stays true no second request is made;
        // the timeout then takes over.
        PlayFabClientAPI.GetUserData(request, OnGetUserData, titleDataError);
    }

    void OnGetUserData(GetUserDataResult result)
    {

		//level
        if (result.Data.ContainsKey("Level"))
        {
            if(xpPlayer2 != null)
            {
                xpPlayer2.text = result.Data["Level"].Value;
                xpPlayer2.enabled = true;
                PlayerPrefs.SetIntACT("levelCharacter", int.Parse(result.Data["Level"].Value));
            }
        }
        else
        {
            PlayerPrefs.SetIntACT("levelCharacter", 1);
            if(xpPlayer2 != null)
                xpPlayer2.text = "1";
        }

		if(imgXp2 != null)
			imgXp2.enabled = true;

		if(user2Star != null)
        {
			if (PlayerPrefs.GetIntACT ("levelCharacter") >= 20) {
				user2Star.sprite = stars [2];
			} else if (PlayerPrefs.GetIntACT ("levelCharacter") >= 10) {
				user2Star.sprite = stars [1];
			} else {
				user2Star.sprite = stars [0];
			}
		}

		//record 1
        var records = result.Data.ContainsKey("RecordEvent") ? (Dictionary<string, object>)Json.Deserialize(result.Data["RecordEvent"].Value) : new Dictionary<string, object>();
        if (records.ContainsKey("recordEvent"+eventId))
        {
            // 0 and 9999 count as no record and, like a missing entry, store 20.5.
            if(records["recordEvent"+eventId].ToString() == "0" || records["recordEvent"+eventId].ToString() == "9999")
            {
                PlayerPrefs.SetFloat("recordTimeOpp", 20.5f);
            }
            else
            {
                PlayerPrefs.SetFloat("recordTimeOpp", float.Parse(records["recordEvent"+eventId].ToString()));
            }

        }
        else
        {
            Debug.Log("record: 999");
            PlayerPrefs.SetFloat("recordTimeOpp", 20.5f);
        }
        Debug.Log("-record: "+PlayerPrefs.GetFloat("recordTimeOpp"));


		//record 2
        if (records.ContainsKey("recordEvent"+eventId+"char"))
        {
            Debug.Log("recordChar: " + records["recordEvent"+eventId+"char"]);
            int idOpp = int.Parse ( records ["recordEvent" + eventId + "char"].ToString());
            // Character ids below 9 are replaced by a weighted draw from percArray, so such a
            // rival's stored id becomes 1 to 8.
            if (idOpp < 9) {
                idOpp = rndOpp.Next (0, percArray.Length);
                idOpp = int.Parse(percArray [idOpp]);
                Debug.Log ("-idOpp: " + idOpp);
            }
            PlayerPrefs.SetIntACT("recordCharacter",  idOpp);

            // Stored ids start at 1 and face indexes at 0: id 3 shows charFaces_list[2].
            recordCharacter = idOpp - 1;
        }
        else
        {
            Debug.Log("recordChar: 1");
            PlayerPrefs.SetIntACT("recordCharacter", 1);
            recordCharacter = 0;
        }

		if (_animPanel != null) {
			_animPanel.wrapMode = WrapMode.Once;
			_animPanel.Play ("playerChoose");
		}
		
		if (_animText != null) {
			_animText.wrapMode = WrapMode.Loop;
			_animText.Play ("txtVSAnim");
		}

		// Setting stop last means spinFaces only swaps in the rival once every value above is
		// stored.
		stop = true;
    }
}
