using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Options screen: music on or off, the credits and about panels, and restoring purchases
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class FOptionScreen : FScreen
{
	public UILabel MusicText;

	public override void Update()
	{
		base.Update();

		if(Input.GetKeyDown(KeyCode.Escape) && this == FApp.HUD.TopScreen && !FApp.HUD.PopupsOpen())
		{
			ButtonBack();
		}
	}

	public override void TurnOn()
	{
		base.TurnOn();

		FApp.TrackScreenView("OptionScreen");
		SyncMusic();
	}

	public void ButtonBack()
	{
		FApp.HUD.RemoveScreen(this, true);
	}

	public void ButtonMusic()
	{
		FConfig.Music = !FConfig.Music;
		if(FConfig.Music)
		{
			// in a game the options are reached from the pause bar
			FApp.SoundManager.PlayMusic(FApp.World == null ? "MainMenuTheme" : "PauseTheme");
		}

		// the player's own config keeps the switch for the next start: its other lines stay, the music line is replaced
		List<string> lines = new List<string>();
		if(File.Exists(FApp.UserConfigFilename))
		{
			foreach(string line in File.ReadAllLines(FApp.UserConfigFilename))
			{
				if(line.Split('=')[0].Trim().TrimStart('-').Trim() != "Music")
				{
					lines.Add(line);
				}
			}
		}
		lines.Add(FConfig.Music ? "Music" : "-Music");
		File.WriteAllLines(FApp.UserConfigFilename, lines.ToArray());
		FApp.ConfigSaved();
		SyncMusic();
	}

	public void ButtonCredits()
	{
		FApp.HUD.TurnOnCreditsPanel();
	}

	public void ButtonAbout()
	{
		FApp.HUD.TurnOnAboutPanel();
	}

	public void ButtonRestorePurchases()
	{
		FApp.HUD.TurnOnRestorePurchasesPanel();
		FStorekit.RestorePurchases();
	}

	protected void SyncMusic()
	{
		if(MusicText != null)
		{
			MusicText.text = FConfig.Music ? "Music: On" : "Music: Off";
		}
	}
}
