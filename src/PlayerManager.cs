using UnityEngine;
using UnityEngine.UI;
using Ixrario;

[System.Serializable]
public class PlayerManager 
{
	// This class is to manage various settings on a player

	[HideInInspector] public int m_PlayerNumber;              // This specifies which player this the manager for.
	[HideInInspector] public GameObject m_Instance; // A reference to the instance of the player when it is created.
	public GameObject m_PlayerRenderers;

	public string m_PlayerName;

    public string m_LocalPlayerID;

	[HideInInspector] public bool m_IsReady;
    
	public float m_PlayerTime;
    public bool m_IsWinner;

    public PlayerController m_controller;


    /// <summary>
    /// m_Instance must be assigned before this; a missing PlayerController leaves m_controller
    /// null, and every call below then does nothing.
    /// </summary>
    public void Setup ()
	{

        m_controller = m_Instance.GetComponent<PlayerController>();

	}

	public void waitAnim()
	{
		if(m_controller != null)
		m_controller.waitCountdown();

	}

	// Used during the phases of the game where the player shouldn't be able to control their character.
	public void DisableControl ()
	{
        if(m_controller != null)
        m_controller.enabled = false;
	}

	// Used during the phases of the game where the player should be able to control their character.
	public void EnableControl ()
	{
        if(m_controller != null)
        m_controller.enabled = true;
	}

	// Returns the player's name.
	public string GetName()
	{
		return m_PlayerName;
	}

	public bool IsReady()
	{
		return m_IsReady;
	}
	public void Reset ()
	{
	}

	public void celebrationAnim(string idWinner)
	{
		
		if(m_controller != null)
		{
			// Only the player whose id equals the winner id is marked as winner; every other one
			// gets false.
			m_IsWinner = (m_LocalPlayerID == idWinner) ? true : false;
            m_controller.heWon = m_IsWinner;
            m_controller.finishing(m_IsWinner);
		}

	}

}
