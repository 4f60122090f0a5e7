/*
 * Fills one leaderboard row prefab: setData writes the texts, formats the time and chooses icons
 * and tints. When the row's name matches the local player, it replaces trophies and level with the
 * live values.
 */
using UnityEngine;
using UnityEngine.UI;

public class playerRecord : MonoBehaviour {

    public Text  rankTXT;
    public Text  recordTXT;
    public Text  playernameTXT;
    public Image trophyImage;
    public Text  trophiesTXT;
    public Image levelImage;
    public Text  levelTXT;

    public Image flagImage;
    public Image backImage;

    public Sprite[] stars;
    public Sprite[] flags;

    float recTmp;

    public void setData(string rank, string record, string name, string trophies, string level, int idFlag) {

        rankTXT.text        = rank;

        if(record != string.Empty) {
            recTmp = float.Parse(record);
            // "5.5" becomes "5.500s" and "123.4567" becomes "123.457s"; record must parse as a
            // float unless it is empty.
            recordTXT.text  = recTmp.ToString("##0.000") + "s";
        } else recordTXT.text  = string.Empty;

        playernameTXT.text  = name;
        trophiesTXT.text    = trophies;
        levelTXT.text       = level;

        // Flag -1 marks the blank filler row, so the flag, trophy and level icons turn
        // transparent. Otherwise a flag sprite is drawn from indices 0 to 8, so flags needs at
        // least nine entries.
        if(idFlag == -1) {
            flagImage.color = new Color(0,0,0,0);
            trophyImage.color = new Color(0,0,0,0);
            levelImage.color = new Color(0,0,0,0);
        } else
        flagImage.sprite    = flags[ Random.Range(0, 9) ];

        flagImage.color     = new Color(0,0,0,0);

        // Only the local player's row keeps its background.
        if(name == GameVariables.playerNameKey) {
            trophiesTXT.text    = GameVariables.trophiesKey;
            levelTXT.text       = GameVariables.levelKey;
        } else {
            backImage.color = new Color(0,0,0,0);
        }

        // The level argument is used here, not the replaced text: 25 gives stars[2], 12 gives
        // stars[1] and 3 gives stars[0].
        if(levelImage != null && level != string.Empty) {
            if(int.Parse(level) >= 20) levelImage.sprite = stars[2];
            else if(int.Parse(level) >= 10) levelImage.sprite  = stars[1];
            else levelImage.sprite  = stars[0];
        }
    }
}
