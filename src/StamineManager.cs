/*
 * Keeps stamina as a fraction shown by an Image fill and changed by callers through lessStamina
 * and moreStamina. Below 0.3 it starts the text animator and vibrates once on iPhone. Rising above
 * 0.3 stops the animation, whitens the text and re-arms the vibration.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixrario;

public class StamineManager : MonoBehaviour {

	//UI
	public Image stamine;
	public Text textStamine;
	Animator stamineAnim;

	/// <summary>
	/// This starts false, so the first vibration needs moreStamina to pass 0.3 first.
	/// </summary>
	bool doVibration;

	[HideInInspector]
	public float percStamina = 1.0f;
	
	void Start () 
	{
		percStamina = 1.0f;
		if (this.textStamine != null)
		{
			this.stamineAnim = textStamine.GetComponent<Animator>();
		}			
		if (this.stamineAnim != null) 
		{
			this.stamineAnim.enabled = false;
		}
	}
	
	public void lessStamina(float amount)
	{
		// The check happens before subtracting, so the value can go below zero. For example, 0.05
		// minus 0.1 gives -0.05.
		if (this.percStamina > 0) percStamina -= amount;
		
		this.stamine.fillAmount = this.percStamina;
		if (this.textStamine != null && this.percStamina < 0.3f)
		{	
			if (this.stamineAnim != null) {
				this.stamineAnim.enabled = true;
			}			
			if (this.doVibration)
			{
				if (Application.platform == RuntimePlatform.IPhonePlayer){
					Handheld.Vibrate();
				}
				this.doVibration = false; //one vibration is enough
			}
		}
	}
	
	public void moreStamina(float amount)
	{
		// The cap is checked before adding, so the value can exceed 1. For example, 0.95 plus 0.1
		// gives 1.05.
		if (this.percStamina < 1) this.percStamina += amount;
		this.stamine.fillAmount = this.percStamina;
		if (this.textStamine != null && this.percStamina > 0.3f)
		{	
			if (this.stamineAnim != null) {
				this.stamineAnim.enabled = false;
			}
			this.textStamine.color = Color.white;	

			this.doVibration = true;			
		}
	}
}
