using System;
using UnityEngine;

/// <summary>
/// The snapping scroll of the character buttons.
/// </summary>
public class ScrollController : MonoBehaviour {

	public int minButtonNum;

	public void putOnItem(int item) {
		throw new NotImplementedException();
	}
}
