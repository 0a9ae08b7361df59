// A plain stand-in for the NGUI UI kit: widgets keep the values the code sets, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = new Color(1, 1, 1, 1);

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget
{
	public string text;

	public Font trueTypeFont;
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;
}

public class UIButton : MonoBehaviour
{
	public Color defaultColor, hover, pressed;
}

public class UIPanel : MonoBehaviour
{
	public int depth;

	public float alpha = 1f;
}

public class UIProgressBar : MonoBehaviour
{
	public float value;
}

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	public string State = "";

	/// <summary>
	/// Playing or resetting only records State here, while NGUI animates the tweened value over
	/// duration; this stub never changes that value.
	/// </summary>
	public void PlayForward()
	{
		enabled = true;
		State = "forward";
	}

	public void PlayReverse()
	{
		enabled = true;
		State = "reverse";
	}

	public void ResetToBeginning()
	{
		State = "reset";
	}
}

public class TweenPosition : UITweener
{
}

public class TweenScale : UITweener
{
}

public class TweenRotation : UITweener
{
}

public class TweenAlpha : UITweener
{
}

public class TweenColor : UITweener
{
}

public static class Localization
{
	public static string language = "English";

	// Rows of Localization.csv by key; the header row is under "KEY".
	private static Dictionary<string, string[]> table;

	public static string Get(string key)
	{
		table ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Localization.csv")).Select(line => line.Split(',')).ToDictionary(cells => cells[0]);
		string[] row;
		if (!table.TryGetValue(key, out row))
		{
			return key;
		}
		return row[Array.IndexOf(table["KEY"], language)];
	}
}
