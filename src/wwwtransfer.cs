/*
 * Sends form POSTs to backend endpoints and waits for each reply in a coroutine. doPost and
 * doPostEncuesta post to the same endpoint, each with an action field, and store that action in
 * currAction. doPostNewUser posts an "insert_player" action to a different endpoint and leaves
 * currAction unchanged. All three share WaitForRequest, which waits for the request to finish,
 * logs any error and disposes the request.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using Ixrario;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class wwwtransfer : MonoBehaviour
{
    int botellasGanadas;
    [HideInInspector]
    public List<string> referidos_borrar = new List<string>();
    string currAction = string.Empty;

    /// <summary>
    /// send REQUEST to the game BACKEND
    /// </summary>
    /// <param name="idPlayFab"> PlayFab ID</param>
    /// <param name="idFacebook"> Facebook ID</param>
    /// <param name="idRequest"> Request ID  </param>
    /// <param name="used"> used flag </param>
    /// <param name="action"> ACTION to be executed </param>
    /// 
    public void doPost(string idPlayFab, string idFacebook, string idRequest, int used, string action)
    {
        // Only doPost clears this list, and it does so at the start of every call.
        referidos_borrar.Clear();
        currAction = action;

        string url = "https://campaign.example/game/api.php";
        WWWForm form = new WWWForm();
        form.AddField("action", action);
        form.AddField("playfab_id", idPlayFab);
        form.AddField("facebook_id", idFacebook);
        form.AddField("request_id", idRequest);
        // The used flag is sent as an integer form field.
        form.AddField("used", used);

        // Each call starts its own coroutine, so several requests can be in flight at once while
        // currAction holds only the most recent action.
        WWW localData = new WWW(url, form);
        StartCoroutine(WaitForRequest(localData));
    }

    public void doPostEncuesta(int idEncuesta, string idPlayFab, int answ1, int answ2, int answ3, int answ4, int answ5, string action)
    {
        currAction = action;

        string url = "https://campaign.example/game/api.php";
        WWWForm form = new WWWForm();
        form.AddField("action", action);
        form.AddField("question_id", idEncuesta);
        form.AddField("playfab_id", idPlayFab);
        form.AddField("answer_1", answ1);
        form.AddField("answer_2", answ2);
        form.AddField("answer_3", answ3);
        form.AddField("answer_4", answ4);
        form.AddField("answer_5", answ5);

        WWW localData = new WWW(url, form);
        StartCoroutine(WaitForRequest(localData));
    }

    public void doPostNewUser(string idPlayFab, string userName)
    {
        string url = "http://players.example/game/api.php";
        WWWForm form = new WWWForm();
        form.AddField("action", "insert_player");
        form.AddField("playfab_id", idPlayFab);
        form.AddField("playfab_name", userName);

        WWW localData = new WWW(url, form);
        StartCoroutine(WaitForRequest(localData));
    }


    IEnumerator WaitForRequest(WWW www)
    {
        // Yielding a WWW suspends the coroutine until the download finishes or fails; Dispose then
        // releases the request in both cases.
        yield return www;
        if (www.error == null)
        {
        }
        else
        {
            Debug.Log("WWW error: " + www.error);
        }
        www.Dispose();
    }
}
