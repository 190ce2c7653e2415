/*
 * Holds the text and image references that one list row fills in.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeadItem : MonoBehaviour
{
	public Text Name;
	public Text Score;
	public Text Degree;
	public Image Background;
}
