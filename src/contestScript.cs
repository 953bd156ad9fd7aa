using UnityEngine;

/// <summary>
/// The contest screen. Its participate button opens the registration window.
/// </summary>
public class contestScript : MonoBehaviour
{
    // The id the player registered for the contest with; empty until then.
    public string m_registeredId = "";

    public void contestRegistrationComplete()
    {
        m_registeredId = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("contestregid");
    }

    public void BackRegistrationScreen()
    {
        gameObject.SetActive(true);
    }
}
