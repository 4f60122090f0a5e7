/*
 * Builds a leaderboard of the player's Facebook friends ranked by trophies, with the player placed
 * among them. On opening, the Facebook ids in GameVariables are mapped to PlayFab ids, and
 * readFriendsData then requests each friend's data one at a time. GetUserDataCallBack stores each
 * result in the slot at arrayIndex and advances; after the last friend, sortAndShow sorts the
 * results and creates the rows. friendName, friendTrophies, friendLevel and friendPictureURL are
 * parallel arrays sharing that index. checkConnection runs alongside as a timeout, and stopSearch,
 * errors and the stopped flag end the search and make late callbacks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;


public class facebookFriends : MonoBehaviour
{ 
    private Animator _anim;
    private PanelManager pmngr_script;
    public GameObject panelManagerGO; 

    public GameObject facebookFriendGO;
    public RectTransform friendListContent;
    ScrollRect myScrollRect;
    public RectTransform errorPanel;
    public RectTransform loadingImage;
    public RectTransform registerPanel;
 
    /// <summary>
    /// Parallel lists rebuilt from each id lookup: PlayFab id, Facebook id and the display name
    /// matched from GameVariables.
    /// </summary>
    private List<string> friendListPF = new List<string>();
    private List<string> friendListFB = new List<string>();
    private List<string> friendNameListFB = new List<string>();
    /// <summary>
    /// User data keys requested for each friend.
    /// </summary>
    private List<string> getDataPF = new List<string>() {"Trophies", "FacebookPicture"};

    /// <summary>
    /// Per-friend results, sized in Start to the Facebook friend count; a trophies value of "-1"
    /// marks a friend who gets no row.
    /// </summary>
    private string[] friendName;
    private string[] friendTrophies;
    private string[] friendLevel;
    private string[] friendPictureURL;

    private bool stopped;
    private int  totalFriends;

    private string[] txlArray;
    private string playerLevel;

    /// <summary>
    /// Cursor over the friends. nextFriend is true when no data request is pending, so only one
    /// request is in flight and each callback knows its slot from arrayIndex.
    /// </summary>
    private int arrayIndex;
    private bool nextFriend = true;
    /// <summary>
    /// Number of friends skipped in the last build; continueLoading uses it to tell whether the
    /// shown list is already complete.
    /// </summary>
    private int lessFriends;
    /// <summary>
    /// Becomes 1 once the player's own row is inserted, which pushes every later friend's rank down
    /// by one.
    /// </summary>
    private int increaseId;

    //---------------------------------------------------------------
    private bool connectionOk;
    /// <summary>
    /// Timeout in seconds; checkConnection counts connectionTime in whole seconds.
    /// </summary>
    private  float connectionDelay = 23f;
    private  float connectionTime = 10f;
    // Use this for initialization
    void Start()
    {
        _anim = GetComponent<Animator>();
        if (panelManagerGO != null) 
        {
            pmngr_script = panelManagerGO.GetComponent<PanelManager>();
        }
        
        // Ascending trophy thresholds from which each friend's level is derived.
        txlArray = Ixrario.PlayerPrefs.GetStringArrayACT ("trophiesXLevel", ",");

        if (friendListContent != null)
        {
            myScrollRect = friendListContent.parent.GetComponent<ScrollRect>();
            // A value of 1 scrolls the list to the top.
            myScrollRect.verticalNormalizedPosition = 1;
        }

        totalFriends = GameVariables.friendListFB.Count;  
        friendName = new string[totalFriends];
        friendTrophies = new string[totalFriends];
        friendLevel = new string[totalFriends];
        friendPictureURL = new string[totalFriends];
    }

    void playfabCallBack(GetPlayFabIDsFromFacebookIDsResult result)
    {
        if (stopped) return;

        // Cleared first so that a repeated load does not append to the previous lookup.
        friendListPF.Clear();
        friendListFB.Clear();
        friendNameListFB.Clear();
        
        for (int i = 0; i < result.Data.Count; i++)
        {
            friendListPF.Add(result.Data[i].PlayFabId);
            friendListFB.Add(result.Data[i].FacebookId);

            for (int n = 0; n < GameVariables.friendListFB.Count; n++) 
            {
                // Names are taken from GameVariables by matching the Facebook id, which keeps
                // friendNameListFB in result order.
                if (friendListFB[i] == GameVariables.friendListFB[n]) friendNameListFB.Add(GameVariables.friendNameListFB[n]);
            }
        }

        // Started by name so that stopSearch can stop it by name.
        this.StartCoroutine("readFriendsData", "rf");
    }

    IEnumerator readFriendsData()
    {
        // Every result slot is emptied before each pass, so no value survives from an earlier
        // load.
        for (int i = 0; i < friendName.Length; i++)
        {
            friendName[i] = string.Empty;
        }
        for (int i = 0; i < friendTrophies.Length; i++)
        {
            friendTrophies[i] = string.Empty;
        }
        for (int i = 0; i < friendLevel.Length; i++)
        {
           friendLevel[i] = string.Empty;
        }
        for (int i = 0; i < friendPictureURL.Length; i++)
        {
            friendPictureURL[i] = string.Empty;
        }
        
        while (true)
        {
            if (arrayIndex >= totalFriends)
            {
                break;
            }
            else
            {             
                // Polls every 0.03 seconds until the previous request has called back.
                yield return new WaitForSeconds(0.03f);

                if (nextFriend && arrayIndex < totalFriends)
                {
                    var request = new GetUserDataRequest();
                    request.Keys = getDataPF;
                  
                    // A friend without a PlayFab id gets "-1" and is skipped without sending a
                    // request.
                    if (friendListPF[arrayIndex] == null) 
                    {
                        friendTrophies[arrayIndex] = "-1";
                        arrayIndex++;
                        nextFriend = true;
                        if (arrayIndex >= friendName.Length)
                        {
                            this.StopCoroutine("checkConnection");
                            sortAndShow();
                        }
                    }
                    else
                    {
                        request.PlayFabId = friendListPF[arrayIndex];
                        // The friend's name is sent as custom data and comes back in
                        // GetUserDataCallBack as result.CustomData, which fills friendName.
                        PlayFabClientAPI.GetUserData(request, GetUserDataCallBack, GetPlayfabError, friendNameListFB[arrayIndex], null);
                        nextFriend = false;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Fills the slot at arrayIndex, which has not moved since the request was sent, then advances
    /// so that readFriendsData issues the next request.
    /// </summary>
    private void GetUserDataCallBack(GetUserDataResult result)
    {
        if (stopped) return;
 
        if (result.Data.ContainsKey("Trophies")) 
        { 
            if (result.Data.ContainsKey("FacebookPicture"))
            {
                friendPictureURL[arrayIndex] = result.Data["FacebookPicture"].Value;
            } 
            else
            {
                friendPictureURL[arrayIndex] = "www.verdura.en.arg";
            }
            friendName[arrayIndex] = result.CustomData.ToString();
            friendTrophies[arrayIndex] = result.Data["Trophies"].Value.ToString();

            // txlArray holds ascending trophy thresholds; the level is the index of the first
            // threshold above the trophy count. With thresholds 10,50,100 and 60 trophies, the
            // level is 2; if no threshold is above the count, it is the top level.
            playerLevel = txlArray.Length.ToString();
            for (int i = 0; i < txlArray.Length; i++)
            {
                if (int.Parse(friendTrophies[arrayIndex]) < int.Parse(txlArray[i]))
                {
                    playerLevel = i.ToString();
                    break;
                }
            }

            friendLevel[arrayIndex] = playerLevel;
        }
        else
        {
            // A friend without trophies data gets "-1" and so gets no row in sortAndShow.
            friendTrophies[arrayIndex] = "-1";
        }
        
        arrayIndex++;
        nextFriend = true;
        
        // After the last slot, the timeout watch is stopped and the list is built.
        if (arrayIndex >= friendName.Length)
        {
            this.StopCoroutine("checkConnection");
            sortAndShow();
        }
    }
  
    /// <summary>
    /// Handles failures of both the id lookup and each per-friend request: existing rows are
    /// removed after 0.1 seconds, the error panel replaces the loading image, and the search stops.
    /// </summary>
    void GetPlayfabError(PlayFabError error)
    {
        Debug.Log("- GetPlayfabError: " + error.ErrorMessage);
      
        if (friendListContent != null)
        {
            friendFacebook[] friendsREC = friendListContent.GetComponentsInChildren<friendFacebook>();
            if (friendsREC.Length > 0)
            {
                for (int i = 0; i < friendsREC.Length; i++) 
                {
                    Destroy(friendsREC[i].gameObject, 0.1f);
                }
            }
        }
        
        if(errorPanel != null)
            errorPanel.gameObject.SetActive(true);
        
        if(loadingImage != null)
            loadingImage.gameObject.SetActive(false);
 
        stopSearch();
    }

    //-------------------------------------------------------------- Abrir o cerrar panel
    public void startLoadFriends()
    {
        // A player who is not logged in with Facebook gets the register panel in its facebook mode
        // instead of the list.
        if (PlayerPrefs.GetInt("facebookLogin") == 0)
        {
            if (registerPanel != null)
            {
                registerPanel regPanel_av = registerPanel.GetComponentInChildren<registerPanel>(true);
                if(regPanel_av != null) regPanel_av.setGUI("facebook");
                registerPanel.gameObject.SetActive(true);
            }
        }
        else
        {
            // The object is activated first because Unity cannot start a coroutine on an inactive
            // GameObject.
            this.gameObject.SetActive(true);
            StartCoroutine(continueLoading());
        }
    }


    IEnumerator continueLoading()
    {  
        if(errorPanel != null)
            errorPanel.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        if (_anim != null && pmngr_script != null)
        {
            pmngr_script.OpenPanel(_anim);
        }
        else
        {
            // Without the Animator or the PanelManager nothing more runs, so no friends are
            // loaded.
            yield break;
        }
        
        CustomEvents.AN_UserParamEvent("FRIENDS BUTTON - User trying to see his friends", GameVariables.playerIdKey);
  
        // Resets the search state left behind by stopSearch or by a finished load.
        stopped = false;
        arrayIndex = 0;
        nextFriend = true;

        if (friendListContent != null)
        {
            friendFacebook[] friendsREC = friendListContent.GetComponentsInChildren<friendFacebook>();
            // A complete list has one row for each friend with trophies plus the player's row.
            // Example: 5 friends, 1 of them skipped last time, need 5 + 1 - 1 = 5 rows; fewer rows
            // mean a rebuild, otherwise only missing pictures are retried.
            if (friendsREC.Length < GameVariables.friendListFB.Count + 1 - lessFriends)
            {
                if (GameVariables.friendListFB.Count > 0)
                {
                    if (friendsREC.Length > 0)
                    {
                        for (int i = 0; i < friendsREC.Length; i++)
                        {
                            Destroy(friendsREC[i].gameObject, 0.1f);
                        }
                    }

                    if(loadingImage != null)
                        loadingImage.gameObject.SetActive(true);

                    PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs(new GetPlayFabIDsFromFacebookIDsRequest() { FacebookIDs = GameVariables.friendListFB },
                       playfabCallBack, GetPlayfabError);

                    // Starts the timeout alongside the asynchronous lookup.
                    this.StartCoroutine("checkConnection", "cc");
                }
                else
                { 
                    // With no Facebook friends, the list is just the player's own row at rank 1.
                    GameObject fFBf = Instantiate(facebookFriendGO);
                    friendFacebook ff_script = fFBf.GetComponent<friendFacebook>();
                    ff_script.setData("1", GameVariables.playerNameKey, GameVariables.trophiesKey, GameVariables.levelKey, 1, null);
                    fFBf.transform.SetParent(friendListContent, false);
                }
            }
            else if (GameVariables.friendListFB.Count > 0 && friendsREC.Length > 0)
            {
                for (int i = 0; i < friendsREC.Length; i++)
                {
                    // Only rows whose current sprite name contains "nouser" download their picture
                    // again; the others keep theirs.
                    if (friendsREC[i].userPicture.sprite.name.ToLower().Contains("nouser"))
                    {
                        friendsREC[i].reLoadPicture();
                    }
                }
            }
        }
    }


    /// <summary>
    /// Stops both coroutines by name and sets stopped, so pending PlayFab callbacks return without
    /// touching the arrays.
    /// </summary>
    public void stopSearch()
    {
        this.StopCoroutine("readFriendsData");
        this.StopCoroutine("checkConnection");
        stopped = true;
    }

    
    /// <summary>
    /// Sorts the four parallel arrays together by trophies, highest first, then creates one row per
    /// friend and inserts the player's row in order.
    /// </summary>
    void sortAndShow()
    {
        if (facebookFriendGO == null || friendListContent == null)  return;

        string tempName = string.Empty;

        // Exchange sort: each out-of-order pair is swapped in all four arrays so that a friend's
        // values stay on one index; entries of "-1" sink below any non-negative count.
        for (int i = 0; i < friendTrophies.Length; i++)
        {
            for (int n = i + 1; n < friendTrophies.Length; n++)
            {
                if (int.Parse(friendTrophies[i]) < int.Parse(friendTrophies[n]))
                {
                    tempName = friendTrophies[i];
                    friendTrophies[i] = friendTrophies[n];
                    friendTrophies[n] = tempName;

                    tempName = friendName[i];
                    friendName[i] = friendName[n];
                    friendName[n] = tempName;
                    
                    tempName = friendLevel[i];
                    friendLevel[i] = friendLevel[n];
                    friendLevel[n] = tempName;
                    
                    tempName = friendPictureURL[i];
                    friendPictureURL[i] = friendPictureURL[n];
                    friendPictureURL[n] = tempName;
                }
            }
        }

        bool playerProcessed = false;
        int i0 = 0;
        lessFriends = 0;
        increaseId = 0;
        
        while (i0 < friendName.Length)
        {               
            if (friendTrophies[i0] != "-1")
            {
                GameObject fFB = Instantiate(facebookFriendGO);
                friendFacebook ff_script = fFB.GetComponent<friendFacebook>();

                // The player goes before the first friend with the same or fewer trophies, and i0
                // is not advanced, so that friend is shown on the next pass. Example: friends with
                // 300, 120 and 80 and a player with 100 give ranks 1, 2, the player at 3, then 80
                // at 2 + 1 + 1 = 4.
                if (!playerProcessed && int.Parse(friendTrophies[i0]) <= int.Parse(GameVariables.trophiesKey))
                {
                    ff_script.setData((i0 + 1).ToString(), GameVariables.playerNameKey, GameVariables.trophiesKey,
                                      GameVariables.levelKey, 1, null);  
                    increaseId = 1;   
                    playerProcessed = true;
                }
                else
                {
                    ff_script.setData((i0 + 1 + increaseId).ToString(), friendName[i0], friendTrophies[i0],
                                      friendLevel[i0], 1, friendPictureURL[i0]);
                    i0++;
                }

                fFB.transform.SetParent(friendListContent, false);
            }
            else
            {
                // A skipped friend still advances i0 but is counted, so the last rank and the
                // completeness check in continueLoading allow for it.
                lessFriends++;
                i0++;
            }
        }

        // If no friend has that few trophies, the player comes last. Example: friends with 300 and
        // 120 plus one skipped friend leave i0 at 3 and lessFriends at 1, so the player is rank 3.
        if (!playerProcessed)
        {
            GameObject fFBlast = Instantiate(facebookFriendGO);
            friendFacebook ff_scriptLast = fFBlast.GetComponent<friendFacebook>();
            ff_scriptLast.setData((i0 + 1 - lessFriends).ToString(), GameVariables.playerNameKey, GameVariables.trophiesKey,
                                      GameVariables.levelKey, 1, null);
            fFBlast.transform.SetParent(friendListContent, false);
        }

        if(loadingImage != null)
            loadingImage.gameObject.SetActive(false);
    }


    /// <summary>
    /// Watches the load: after connectionDelay seconds without completion, it shows the error
    /// panel, hides the loading image and stops the search.
    /// </summary>
    IEnumerator checkConnection()
    {
        // Restarted on every load; connectionOk is only cleared here, so the loop ends by timeout
        // or when the last friend is read.
        connectionTime = 0;
        connectionOk = false;

        while (true)
        {
            if (connectionOk)
            {
                Debug.Log("* Connection Ok");
                break;
            }
            else if (connectionTime >= connectionDelay)
            {
                Debug.Log("* Connection Error (time out)");

                if (errorPanel != null)
                    errorPanel.gameObject.SetActive(true);
                
                if(loadingImage != null)
                    loadingImage.gameObject.SetActive(false);
                
                stopSearch();
                break;
       
            }
            yield return new WaitForSeconds(1);
            connectionTime++;
        }
    }

}
