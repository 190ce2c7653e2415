/*
 * Shows a message in a dialog that hides itself Duration seconds later. Update checks the timer
 * each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;

public class InfoDialog : MonoBehaviour
{
	public Text Text;
	public float Duration = 1;

	TimeWatch _ShowTW;


	public void Show(string text)
	{
		_ShowTW.Begin(Duration, false);

		// Null or empty text keeps the previous message.
		if (Text != null && ! string.IsNullOrEmpty(text))
		{
			Text.text = text;
		}

		gameObject.SetActive(true);
	}


	void Update()
	{
		if (_ShowTW.IsEnabledAndOver)
		{
			gameObject.SetActive(false);
			_ShowTW.End();
		}
	}
}
