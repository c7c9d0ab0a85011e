using UnityEngine;

/// <summary>
/// Reads the drivers' names shipped in Resources/customNames.txt, one name a line.
/// </summary>
public class readCustomNames
{
	// Fills names in file order; blank lines are skipped and extra lines ignored.
	public void readNamesFromFile(string[] names)
	{
		TextAsset file = Resources.Load("customNames") as TextAsset;
		int i = 0;
		foreach (string line in file.text.Split('\n'))
		{
			string name = line.Trim();
			if (name.Length == 0 || i >= names.Length)
				continue;
			names[i++] = name;
		}
	}
}
