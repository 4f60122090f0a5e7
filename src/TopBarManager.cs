/*
 * Fills the top bar with the player's name, level, trophy progress toward the next level and both
 * currency amounts. These values come from GameVariables and from the "trophiesXLevel" threshold
 * list in Ixrario.PlayerPrefs. The currencies are formatted once in Awake, while name, level and
 * progress refresh each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class topBarManager : MonoBehaviour {

    public Text     userNameTXT;
    public Text     userLevelTXT;

    public Slider   userBarLevel;
    public Text     trophCurrLevelTXT;

    public Text     hardCurrencyTXT;
    public Text     softCurrencyTXT;
    
    public Button   backBtn;

    void Awake() {

        if(hardCurrencyTXT != null) {
            int hc = int.Parse(GameVariables.hardCurrencyKey);
            // With a comma group separator, 1234567 becomes "1,234,567" and then "1.234.567". The
            // "###,###" format gives an empty string for 0, hence the "0" fallback.
            hardCurrencyTXT.text = "" + hc.ToString("###,###");
            hardCurrencyTXT.text = hardCurrencyTXT.text.Replace(",",".");
            if(hc == 0) 
                hardCurrencyTXT.text = "0";
        }

        if(softCurrencyTXT != null) {
            int sc = int.Parse(GameVariables.softCurrencyKey);
            softCurrencyTXT.text = "" + sc.ToString("###,###");
            softCurrencyTXT.text = softCurrencyTXT.text.Replace(",",".");
            if(sc == 0) 
                softCurrencyTXT.text = "0";
        }
    }

	void Start () {
        
        if(backBtn != null) {
            backBtn.onClick.RemoveAllListeners();
            // Listeners added from code are cleared first so the button ends up with a single
            // runtime listener.
            backBtn.onClick.AddListener( () => backClicked() );
		}
	}

    void OnEnable() {

        if(userNameTXT != null) {
            userNameTXT.text = GameVariables.playerNameKey;    
        }

        int levelOne = 1;
        // A levelKey of "Level" counts as level 1. The level must stay between 1 and the number of
        // thresholds, since it indexes tempTrophy.
        if(GameVariables.levelKey != "Level") levelOne = int.Parse(GameVariables.levelKey);
        if(userLevelTXT != null) {
            userLevelTXT.text = levelOne.ToString();    
        }

        string[] tempTrophy = Ixrario.PlayerPrefs.GetStringArrayACT("trophiesXLevel", ",");

        // Thresholds "0,10,30", level 2 and 18 trophies give 18 - 10 = 8 out of 30 - 10 = 20,
        // shown as "8/20".
        int trophiesLevelAmount     = int.Parse(GameVariables.trophiesKey) - int.Parse(tempTrophy[levelOne-1]);
        if(trophCurrLevelTXT != null) trophCurrLevelTXT.text = trophiesLevelAmount.ToString();    

        // The top level has no entry past it, so its bar is full.
        int trophiesLevelBaseAmount = levelOne < tempTrophy.Length ? int.Parse(tempTrophy[levelOne]) - int.Parse(tempTrophy[levelOne - 1]) : trophiesLevelAmount;
        if(trophCurrLevelTXT != null) trophCurrLevelTXT.text += "/" + trophiesLevelBaseAmount.ToString(); 

        if(userBarLevel != null) {
            
            userBarLevel.maxValue   = trophiesLevelBaseAmount;
            userBarLevel.value      = trophiesLevelAmount;
        }
    }

    public void backClicked() {
        // Loads the scene named by GameVariables.sceneMainMenuKey.
        UnityEngine.SceneManagement.SceneManager.LoadScene(GameVariables.sceneMainMenuKey);
    }
}
