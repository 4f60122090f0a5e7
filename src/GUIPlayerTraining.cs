/*
 * Runs the training screen's HUD: it resets the counters, plays a 3-2-1 countdown that starts the
 * rope, tracks a stamina bar and forwards button presses. The training and rope controllers arrive
 * through linkGUI and linkRope. Without the rope link the countdown still plays but nothing
 * starts, and without the training link jump presses are dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class GUIPlayerTraining : MonoBehaviour {

	private trainingController _tc;

	private ropeController ra_script;

	public Button btnJump;
	public RectTransform infoPanel;
	public Text countDownText;
	public Text jumpsText;
	public Text faultsText;
	public Text pointsText;

	public Image stamine;
	[HideInInspector]
	public float percStamina = 1f;


	private int cdNumb = 3;

	private int points;


	private void Start() {
		if(jumpsText != null)
			jumpsText.text = "0";

		if(faultsText != null)
			faultsText.text = "0";

		if(pointsText != null)
			pointsText.text = "0";


		if(countDownText != null) {
			countDownText.gameObject.SetActive(false);

			countDownText.text = string.Empty;
		}

		percStamina = 1;

		// ra_script is read only when the count reaches zero, about 3 + 3 = 6 seconds after Start,
		// so linkRope only needs to be called before then.
		startCountdown(3f);
	}

	public void linkGUI(trainingController tc_script) {
		_tc = tc_script;
	}

	public void linkRope(ropeController rc_script) {
		ra_script = rc_script;
	}

	public void hideControls() {
		if(btnJump != null) {
			btnJump.gameObject.SetActive(false);
		}

		if(infoPanel != null) {
			infoPanel.gameObject.SetActive(false);
		}

		if(stamine != null) {
			stamine.gameObject.SetActive(false);
		}
	}

	public void showControls() {
		if(btnJump != null) {
			btnJump.gameObject.SetActive(true);
		}

		if(infoPanel != null) {
			infoPanel.gameObject.SetActive(true);
		}

		if(stamine != null) {
			stamine.gameObject.SetActive(true);
		}
	}

	//START CORROTINE FOR COUNTDOWN
	public void startCountdown(float delay) {
		cdNumb = 3;

		StartCoroutine(doCountdown(delay));
	}

	//DO COUNTDOWN
	private IEnumerator doCountdown(float delay) {
		yield return new WaitForSeconds(delay); //DELAY FOR START

		if(countDownText != null) {
			countDownText.color = Color.white;
			countDownText.gameObject.SetActive(true);
			countDownText.text = cdNumb.ToString();
		}

		// Each pass waits one second and then decrements. When the decrement reaches 0, the next
		// pass replaces "0" with "Go!" in the same frame, so "0" never shows.
		while(true) {
			if(cdNumb == 0) {
				countDownText.color = new Color(0.298f, 0.8901f, 0.8784f, 1f);
				countDownText.text = "Go!";

				StartCoroutine(hideCountdown());

				if(ra_script != null) {
					ra_script.initRopeAnim();
				}

				yield break;
			}

			yield return new WaitForSeconds(1f);
			cdNumb--;

			if(countDownText != null) {
				countDownText.text = cdNumb.ToString();
				countDownText.color = Color.white;
			}
		}
	}

	//HIDE TEXT COUNTDOWN
	private IEnumerator hideCountdown() {
		yield return new WaitForSeconds(0.5f);
		countDownText.text = string.Empty;
	}

	private void Update() {
		// This runs on every frame while stamina is empty, so stopRope is called repeatedly, not
		// once.
		if(percStamina <= 0 && countDownText != null) {
			countDownText.color = Color.white;
			countDownText.text = "Perfect!";
			
			if(ra_script != null) {
				ra_script.stopRope();
			}
		}
	}

	public void lessStamina(float amount) {

		// The guard is checked before subtracting, so the value can dip below 0: 0.05 minus 0.1
		// leaves -0.05, which Update still treats as empty.
		if(percStamina > 0)
			percStamina -= amount;

		stamine.fillAmount = percStamina;
	}

	public void moreStamina(float amount) {

		// Likewise this can end above 1: 0.95 plus 0.1 gives 1.05.
		if(percStamina < 1)
			percStamina += amount;

		stamine.fillAmount = percStamina;
	}

	public void getTouches(string action) {

		// Back is handled before the link checks, so it works even with no controllers linked.
		if(action == "buttonBack") {
			SceneManager.LoadScene("Character_Selection");
		}

		if(_tc == null)
			return;

		// Jumps are ignored until the rope reports started; with no rope linked, they pass
		// straight through.
		if(ra_script != null && !ra_script.started)
			return;


		switch(action) {
			case "jump":
				_tc.jumpAnim();
				break;
		}

	}
}
