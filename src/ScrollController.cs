using UnityEngine;

/// <summary>
/// The snapping scroll of the character buttons. The button nearest the centre is minButtonNum; while the
/// player drags, the scroll rect moves the panel, and when the drag ends the panel slides until that button
/// sits on the centre.
/// </summary>
public class ScrollController : MonoBehaviour {

	public RectTransform panel;
	public RectTransform[] bttn;
	public RectTransform center;

	public int minButtonNum;

	private bool dragging = false;

	// Buttons are evenly spaced along the panel, the first one at the panel's origin.
	private float bttnDistance;

	void Start () {
		bttnDistance = Mathf.Abs(bttn[1].anchoredPosition.x - bttn[0].anchoredPosition.x);
	}

	void Update () {
		float minDistance = float.MaxValue;
		for (int i = 0; i < bttn.Length; i++) {
			float distance = Mathf.Abs(center.position.x - bttn[i].position.x);
			if (distance < minDistance) {
				minDistance = distance;
				minButtonNum = i;
			}
		}

		if (!dragging) {
			float newX = Mathf.Lerp(panel.anchoredPosition.x, minButtonNum * -bttnDistance, Time.deltaTime * 10f);
			panel.anchoredPosition = new Vector2(newX, panel.anchoredPosition.y);
		}
	}

	public void StartDrag () {
		dragging = true;
	}

	public void EndDrag () {
		dragging = false;
	}

	public void putOnItem (int item) {
		panel.anchoredPosition = new Vector2(item * -bttnDistance, panel.anchoredPosition.y);
		minButtonNum = item;
	}
}
