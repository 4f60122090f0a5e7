/*
 * Runs a store screen with coin and gem offers. Start fills the offer labels from comma-separated
 * lists stored under preference keys. It then wires each button either to a real-money purchase
 * through the Purchaser on the "_UnityIAPs" object or to an exchange of gems for coins. Awake has
 * to run first so the lookups Start relies on are in place. An exchange takes two steps:
 * tryChangeGems stores the chosen amount and price and opens a panel, then confirmOk reads those
 * stored values to debit gems and credit coins. updateUI redraws a balance and plays its sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using Ixrario;

public class IAPmanager : MonoBehaviour
{
    /// <summary>
    /// Found by name in Awake; when it is absent, Start leaves purch_script null and wires no
    /// buttons.
    /// </summary>
    GameObject purchaerGO;
    Purchaser purch_script;

    public RectTransform gemsPanel;
    public RectTransform coinsPanel;
    public RectTransform messagePanel;
    public RectTransform confirmPanel;

    /// <summary>
    /// Taken from the root of this object's hierarchy; when it is null, confirmOk moves no currency
    /// but still sends its analytics event.
    /// </summary>
    MyPlayFabTransac pftrans_script;

    AudioSource _as;

    /// <summary>
    /// Written by tryChangeGems and read by confirmOk, so a confirmation acts on the offer that was
    /// clicked most recently.
    /// </summary>
    int amount;
    int price;

    [Space(2)]
    [Header("[ IAP COINS ]")]
    public Button btnIAP1;
    public Button btnIAP2;
    public Button btnIAP3;
    public Button btnIAP4;
    public Button btnIAP5;
    public Text SC_amountIAP1;
    public Text SC_priceIAP1;
    public Text SC_priceOffIAP1;
    public Text SC_amountIAP2;
    public Text SC_priceIAP2;
    public Text SC_priceOffIAP2;
    public Text SC_amountIAP3;
    public Text SC_priceIAP3;
    public Text SC_priceOffIAP3;    
    
    public Text txtCoins;
    public AudioClip coinSound;


    [Space(2)]
    [Header("[ IAP GEMS ]")]
    public Button btnIAP1_Gems;
    public Button btnIAP2_Gems;
    public Button btnIAP3_Gems;
    public Button btnIAP4_Gems;
    public Button btnIAP5_Gems;
    public Button btnIAP6_Gems;
    public Text HC_amountIAP1;
    public Text HC_priceIAP1;
    public Text HC_priceOffIAP1;
    public Text HC_amountIAP2;
    public Text HC_priceIAP2;
    public Text HC_priceOffIAP2;
    public Text HC_amountIAP3;
    public Text HC_priceIAP3;
    public Text HC_priceOffIAP3;
    public Text HC_amountIAP4;
    public Text HC_priceIAP4;
    public Text HC_priceOffIAP4;
    public Text HC_amountIAP5;
    public Text HC_priceIAP5;
    public Text HC_priceOffIAP5;
    public Text HC_amountIAP6;
    public Text HC_priceIAP6;
    public Text HC_priceOffIAP6;  

    public Text txtGems;
    public AudioClip gemSound;

    
    // Use this for initialization
    void Awake ()
    {
        purchaerGO = GameObject.Find("_UnityIAPs");
        pftrans_script = transform.root.GetComponent<MyPlayFabTransac>();
        _as = GetComponent<AudioSource>();
    }

    // Use this for initialization
    void Start ()
    {
        //SOFTCURRENCY
        string[] amArraySC = Ixrario.PlayerPrefs.GetStringArrayACT("amountSC", ",");
        // Each list is read by position, so entry 0 feeds offer 1; the soft lists need at least
        // three entries and the hard lists six.
        SC_amountIAP1.text = amArraySC[0];
        SC_amountIAP2.text = amArraySC[1];
        SC_amountIAP3.text = amArraySC[2];

        string[] prArraySC = Ixrario.PlayerPrefs.GetStringArrayACT("priceSC", ",");
        SC_priceIAP1.text = prArraySC[0];
        SC_priceIAP2.text = prArraySC[1];
        SC_priceIAP3.text = prArraySC[2];

        string[] value = Ixrario.PlayerPrefs.GetStringArrayACT("priceOffSC", ",");
        // A stored entry "20" displays as "20%" with "OFF" on the next line.
        SC_priceOffIAP2.text = value[1] + "%\nOFF";
        SC_priceOffIAP3.text = value[2] + "%\nOFF";


        //HARDCURRENCY
        string[] amArrayHC = Ixrario.PlayerPrefs.GetStringArrayACT("amountHC", ",");
        HC_amountIAP1.text = amArrayHC[0];
        HC_amountIAP2.text = amArrayHC[1];
        HC_amountIAP3.text = amArrayHC[2];
        HC_amountIAP4.text = amArrayHC[3];
        HC_amountIAP5.text = amArrayHC[4];
        HC_amountIAP6.text = amArrayHC[5];

        string[] prArrayHC = Ixrario.PlayerPrefs.GetStringArrayACT("priceHC", ",");
        HC_priceIAP1.text = prArrayHC[0];
        HC_priceIAP2.text = prArrayHC[1];
        HC_priceIAP3.text = prArrayHC[2];
        HC_priceIAP4.text = prArrayHC[3];
        HC_priceIAP5.text = prArrayHC[4];
        HC_priceIAP6.text = prArrayHC[5];

        value = Ixrario.PlayerPrefs.GetStringArrayACT("priceOffHC", ",");
        HC_priceOffIAP2.text = value[1] + "%\nOFF";
        HC_priceOffIAP3.text = value[2] + "%\nOFF";
        HC_priceOffIAP4.text = value[3] + "%\nOFF";
        HC_priceOffIAP5.text = value[4] + "%\nOFF";
        HC_priceOffIAP6.text = value[5] + "%\nOFF";


        // All button wiring depends on the purchaser object; without it the buttons keep whatever
        // listeners they already had.
        if (purchaerGO != null)
        {
            purch_script = purchaerGO.GetComponent<Purchaser>();

            //HARDCURRENCY
            if (btnIAP1_Gems != null)
            {
                // Clearing first drops earlier listeners, such as ones set in the Inspector, so a
                // click triggers only the call added here.
                btnIAP1_Gems.onClick.RemoveAllListeners();
                // Gem packs are passed to the Purchaser as a number from 1 to 6 that matches the
                // button.
                btnIAP1_Gems.onClick.AddListener(() => tryBuyConsumable(1));
            }

            if (btnIAP2_Gems != null)
            {
                btnIAP2_Gems.onClick.RemoveAllListeners();
                btnIAP2_Gems.onClick.AddListener(() => tryBuyConsumable(2));
            }

            if (btnIAP3_Gems != null)
            {
                btnIAP3_Gems.onClick.RemoveAllListeners();
                btnIAP3_Gems.onClick.AddListener(() => tryBuyConsumable(3));
            }

            if (btnIAP4_Gems != null)
            {
                btnIAP4_Gems.onClick.RemoveAllListeners();
                btnIAP4_Gems.onClick.AddListener(() => tryBuyConsumable(4));
            }

            if (btnIAP5_Gems != null)
            {
                btnIAP5_Gems.onClick.RemoveAllListeners();
                btnIAP5_Gems.onClick.AddListener(() => tryBuyConsumable(5));
            }            


            if (btnIAP6_Gems != null)
            {
                btnIAP6_Gems.onClick.RemoveAllListeners();
                btnIAP6_Gems.onClick.AddListener(() => tryBuyConsumable(6));
            }


            //SOFTCURRENCY
            if (btnIAP1 != null)
            {
                btnIAP1.onClick.RemoveAllListeners();
                // The strings are parsed only when the button is clicked, from the arrays the
                // lambda captured; with amount "500" and price "10" the click calls
                // tryChangeGems(500, 10).
                btnIAP1.onClick.AddListener(() => tryChangeGems(int.Parse(amArraySC[0]), int.Parse(prArraySC[0])));
            }

            if (btnIAP2 != null)
            {
                btnIAP2.onClick.RemoveAllListeners();
                btnIAP2.onClick.AddListener(() => tryChangeGems(int.Parse(amArraySC[1]), int.Parse(prArraySC[1])));
            }

            if (btnIAP3 != null)
            {
                btnIAP3.onClick.RemoveAllListeners();
                btnIAP3.onClick.AddListener(() => tryChangeGems(int.Parse(amArraySC[2]), int.Parse(prArraySC[2])));
            }

            if (btnIAP4 != null)
            {
                btnIAP4.onClick.RemoveAllListeners();
                btnIAP4.onClick.AddListener(() => tryBuyNonConsumable());
                // A stored no-ads flag disables this button from the start.
                if (Ixrario.PlayerPrefs.GetBoolACT("noAds"))
                    btnIAP4.interactable = false;
            }

            if (btnIAP5 != null)
            {
                btnIAP5.onClick.RemoveAllListeners();
                btnIAP5.onClick.AddListener(() => tryRestore());
            }
        }

        // purch_script is set only when the purchaser object was found, so this registration is
        // skipped otherwise.
        if (purch_script != null)
        {
            purch_script.setIAPmanager(this);
        }
    }

    public void setGUI()
    {
    }


    void OnEnable()
    {
        // A value of 1 shows only the gems panel; any other value, including 0 when the key is
        // missing, shows only the coins panel.
        if (UnityEngine.PlayerPrefs.GetInt("showGemsPanel") == 1)
        {
            if (gemsPanel != null)
                gemsPanel.gameObject.SetActive(true);
            if (coinsPanel != null)
                coinsPanel.gameObject.SetActive(false);
        }
        else
        {
            if (gemsPanel != null)
                gemsPanel.gameObject.SetActive(false);
            if (coinsPanel != null)
                coinsPanel.gameObject.SetActive(true);
        }            
    }

    /// <summary>
    /// Logs the product number and hands it on; without a Purchaser the click has no effect.
    /// </summary>
    void tryBuyConsumable(int idProducto)
    {
        Debug.Log("*idProducto: " + idProducto);

        if (purch_script != null)
        {
            purch_script.BuyConsumable(idProducto);
        }
    }

    void tryBuyNonConsumable()
    {
        Debug.Log("*idProducto: noAds");

        if (purch_script != null)
        {
            purch_script.BuyNonConsumable();
        }        
    }

    /// <summary>
    /// Forwards a restore request to the Purchaser when one was found.
    /// </summary>
    void tryRestore()
    {
        Debug.Log("*tryRestore");

        if (purch_script != null)
        {
            purch_script.RestorePurchases();
        }
    }


    //CONVERT
    void tryChangeGems(int am, int pr)
    {
        this.amount = am;
        this.price = pr;

        Debug.Log("*tryChangeGems: " + amount + " a: " + price);

        // The price is checked against the current gem balance, and an equal value is accepted:
        // with a balance of 10, a price of 10 opens the confirm panel and 11 opens the message
        // panel.
        if (price > int.Parse(GameVariables.hardCurrencyKey))
        {
            if (messagePanel != null)
                messagePanel.gameObject.SetActive(true);
        }
        else
        {
            if (confirmPanel != null)
                confirmPanel.gameObject.SetActive(true);
        }
    }

    public void confirmOk()
    {
        if (pftrans_script != null)
        {
            // Guests get both balance changes applied here, each followed by its own UI refresh;
            // other players' changes go through updateUserVC, which is handed this instance.
            if (UnityEngine.PlayerPrefs.GetInt("guestLogin") == 1)
            {
                pftrans_script.subtractGuestVC(9999, "HC", price);
                updateUI("HC");
                pftrans_script.addGuestVC("SC", amount);
                updateUI("SC");
            }
            else
            {            
                pftrans_script.subtractUserVC("HC", price);
                pftrans_script.updateUserVC("SC", amount, this, null, false);
            }
        }


        //ANALYTICS
        CustomEvents.AN_UserChangeCurrencyEvent("CURRENCY CHANGE - User change currency", GameVariables.playerIdKey, amount.ToString(), price.ToString());
    }

    public void updateUI(string currency)
    {
        // Checked again on each refresh so a no-ads state set after Start also disables the
        // button.
        if (Ixrario.PlayerPrefs.GetBoolACT("noAds"))
            btnIAP4.interactable = false;

        if (currency == "SC")
        {
            if (txtCoins != null)
            {
                int sc = int.Parse(GameVariables.softCurrencyKey);
                // The "#,##0" format groups thousands and the comma is then swapped for a dot,
                // so 1234567 shows as "1.234.567".
                txtCoins.text = sc.ToString("#,##0");
                txtCoins.text = txtCoins.text.Replace(',', '.');

            }


            if (_as != null && coinSound != null)
            {
                // One AudioSource plays both sounds, so the clip is swapped each time and a new
                // play replaces any sound still playing.
                _as.clip = coinSound;
                _as.Play();
            }
        }

        if (currency == "HC")
        {
            if (txtGems != null)
            {
                // Gems use the same format as coins, so 25000 shows as "25.000".
                int hc = int.Parse(GameVariables.hardCurrencyKey);
                txtGems.text = hc.ToString("#,##0");
                txtGems.text = txtGems.text.Replace(',', '.');
            }

            if (_as != null && gemSound != null)
            {
                _as.clip = gemSound;
                _as.Play();
            }
        }
    }

}
