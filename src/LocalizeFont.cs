/*
 * Picks this object's UILabel font at start, based on Localization.language, from fonts held by
 * ResourceBank.
 */
using UnityEngine;

public class LocalizeFont : MonoBehaviour
{
	private Font EnglishFont;

	private Font KoreanFont;

	private void Start()
	{
		this.EnglishFont = ResourceBank.Instance.EnglishFont;
		this.KoreanFont = ResourceBank.Instance.KoreanFont;
		// Any language other than English or Korean leaves the label's existing font unchanged.
		if (Localization.language == "English")
		{
			base.GetComponent<UILabel>().trueTypeFont = this.EnglishFont;
		}
		if (Localization.language == "Korean")
		{
			base.GetComponent<UILabel>().trueTypeFont = this.KoreanFont;
		}
	}
}
