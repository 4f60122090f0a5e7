/*
 * Logs the selected UI object's name, then puts mat on m_object's SkinnedMeshRenderer when
 * changeMaterial runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaterialChanger : MonoBehaviour {

    public GameObject m_object;
	public Material mat;

    public void changeMaterial () {
		print (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
        m_object.GetComponent<SkinnedMeshRenderer>().material = mat;
    }

}
