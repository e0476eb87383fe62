using UnityEngine;

/// <summary>
/// The how-to pages shown over a paused run, one at a time. Runs while the game is paused.
/// </summary>
[System.Serializable]
public class HowToPlayManager : MonoBehaviour
{
	// LoopHandler.HOW_TO_COUNT page objects, set in the scene and hidden there.
	public GameObject[] pages;

	public int currentHowToID = 0;

	public void LoadInGameAssets() {}
	public void UnloadInGameAssets() {}

	/// <summary>
	/// Shows the current page.
	/// </summary>
	public void Init()
	{
		pages[currentHowToID].SetActive(true);
	}

	/// <summary>
	/// Hides the current page and shows the next one, answering false. After the last page it goes
	/// back to page 0, hidden, and answers true.
	/// </summary>
	public bool Clear()
	{
		pages[currentHowToID].SetActive(false);
		currentHowToID++;

		if(currentHowToID >= pages.Length)
		{
			currentHowToID = 0;
			return true;
		}

		pages[currentHowToID].SetActive(true);
		return false;
	}
}
