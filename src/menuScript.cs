using UnityEngine;

/// <summary>
/// The main menu. It steps aside while the contest's registration window is open.
/// </summary>
public class menuScript : MonoBehaviour
{
    public void hideForContest()
    {
        gameObject.SetActive(false);
    }

    public void handleBackForContest()
    {
        gameObject.SetActive(true);
    }
}
