/*
 * Hides this panel's own GameObject and shows nextPanel in its place.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixrario;

public class PreEventManager : MonoBehaviour {

    public GameObject nextPanel;

    public void openPanel()
    {
        gameObject.SetActive(false);
        nextPanel.SetActive(true);
    }
}
