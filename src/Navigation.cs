/*
 * Switches between UI screens by turning GameObjects on and off, and quits the application when
 * Escape is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;


public class Navigation : MonoBehaviour {

	public GameObject[] pages;
	public GameObject	splashPage, motivationPage, welcomePage, helpUsPage, legalPage, questionsPage, buyCoinsPage, correctPage, wrongPage, placeBidPage, multiplayerPage, hintPage, askFriendsPage, completePage, waitPage, errorPage, addCoinsPopup, errorPopup, notEnoughCoinsPopup, uploadForm, cornerPanel;

	public Text coinPopupText, errorText;

	public float		splashDelay = 3.0f;//time before splash play

	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	//toggle to page
	public void GotoPage (GameObject nextPage) {
		// Deactivates every entry in pages first, so nextPage ends up the only visible page.
		foreach(GameObject pg in pages) pg.SetActive(false);
		nextPage.SetActive(true);
	}

	//Show page
	public void ActivatePage (GameObject nextPage) 
	{
		// Unlike GotoPage, this leaves all other pages active, so nextPage shows on top of the
		// current one.
		nextPage.SetActive(true);
	}
}
