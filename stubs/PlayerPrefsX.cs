// Stand-in for the PlayerPrefsX array-preferences script: each array is one PlayerPrefs string under its key, read back exactly.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class PlayerPrefsX
{
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;

	public static void SetIntArray(string key, int[] values)
	{
		PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(values, v => v.ToString(inv))));
	}

	public static int[] GetIntArray(string key)
	{
		return Array.ConvertAll(Split(key), s => int.Parse(s, inv));
	}

	public static void SetFloatArray(string key, float[] values)
	{
		PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(values, v => v.ToString("R", inv))));
	}

	public static float[] GetFloatArray(string key)
	{
		return Array.ConvertAll(Split(key), s => float.Parse(s, inv));
	}

	// Strings are written length-prefixed ("3:abc"), so any text, commas included, reads back; -1 marks null.
	public static void SetStringArray(string key, string[] values)
	{
		StringBuilder sb = new StringBuilder();
		foreach (string v in values)
			sb.Append(v == null ? -1 : v.Length).Append(':').Append(v);
		PlayerPrefs.SetString(key, sb.ToString());
	}

	public static string[] GetStringArray(string key)
	{
		string data = PlayerPrefs.GetString(key);
		var list = new System.Collections.Generic.List<string>();
		for (int i = 0; i < data.Length;)
		{
			int colon = data.IndexOf(':', i);
			int len = int.Parse(data.Substring(i, colon - i), inv);
			list.Add(len < 0 ? null : data.Substring(colon + 1, len));
			i = colon + 1 + Math.Max(len, 0);
		}
		return list.ToArray();
	}

	// A missing key or an empty array reads as an empty array.
	static string[] Split(string key)
	{
		string data = PlayerPrefs.GetString(key);
		return data.Length == 0 ? new string[0] : data.Split(',');
	}
}
