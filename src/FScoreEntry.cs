/*
 * Plain data holder that pairs a name and score with an entry type and an image.
 */
using System;

public class FScoreEntry
{
	public string Name;
	public int Score;
	public FScoreEntryTypes Type;
	public UnityEngine.Texture2D Image;

	public FScoreEntry(string name, int score, FScoreEntryTypes type, UnityEngine.Texture2D image)
	{
		Name = name;
		Score = score;
		Type = type;
		Image = image;
	}
}
