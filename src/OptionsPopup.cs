/*
 * Lets the player view and change audio, visual-effect, notification, automation and battle-speed
 * preferences stored on Managers.Player. Start subscribes one handler per control, and each
 * handler writes the control's new value back to the player settings. OnShow copies the stored
 * settings into the controls. Init sets the tutorial flag and the debug panel state. While
 * tutorial missions are active, the handlers refuse auto-play and any battle speed above the
 * first, showing a message instead.
 */
using UnityEngine;
using System.Linq;

using DorvaDex.Data;
using DorvaDex;

public class OptionsPopup : Popup {

	// Battle Speed Buttons
	public tk2dUIToggleButtonGroup BattleSpeedGroup;
	/// <summary>
	/// Matches the group's options by index; the button for the selected index is disabled so it
	/// cannot be pressed again.
	/// </summary>
	public tk2dUIItem[]            BattleSpeedButtons;

	// Notification Settings
	public tk2dUIToggleButton   ResearchNotif;
	public tk2dUIToggleButton   EnergyNotif;

	// Music and Sounds
	public tk2dUIToggleButton MusicButton;
	public tk2dUIToggleButton SoundButton;
	public tk2dUIToggleButton VfxButton;

	// Auto Settings
	public tk2dUIToggleButton AutoPlayButton;
	public tk2dUIToggleButton AutoComboButton;
	public tk2dUIToggleButton AutoDeckButton;

	public GameObject DebugPanel;

	/// <summary>
	/// Captured in Init from the mission manager and read by the auto-play and battle-speed
	/// handlers.
	/// </summary>
	bool _isTutorialActive;

	public OptionsPopup() {}
	
	void Start() {
		this.MusicButton.OnToggle 		 += OnMusicChange;
		this.SoundButton.OnToggle        += OnSoundChange;
		this.VfxButton.OnToggle 		 += OnVFXChange;
		this.AutoPlayButton.OnToggle     += OnAutoPlayChange;
		this.AutoDeckButton.OnToggle     += OnAutoDeckChange;
		this.AutoComboButton.OnToggle    += OnAutoComboChange;
		this.BattleSpeedGroup.OnChange   += OnBattleSpeedChange;
		ResearchNotif.OnToggle += OnResearchNotifToggle;
		EnergyNotif.OnToggle += OnEnergyNotifToggle;
	}

	public override void OnShow() {
		this.MusicButton.IsOn 		 = Managers.Player.MusicSetting;
		this.SoundButton.IsOn 	 	 = Managers.Player.SoundSetting;
		this.VfxButton.IsOn  		 = Managers.Player.VfxSetting;
		this.AutoPlayButton.IsOn 	 = Managers.Player.AutoPilotSetting;
		this.AutoDeckButton.IsOn 	 = Managers.Player.AutoDeckSetting;
		this.AutoComboButton.IsOn    = Managers.Player.AutoComboSetting;

		// Default battle speed to max speed if out of range
		this.BattleSpeedGroup.SelectedIndex = Mathf.Min((Managers.Player.CombatSpeedSetting - 1), 2);
		this.BattleSpeedButtons[BattleSpeedGroup.SelectedIndex].enabled = false;

 		ResearchNotif.IsOn = Managers.Player.ResearchNotifSetting;
		EnergyNotif.IsOn = Managers.Player.EnergyNotifSetting;

		base.OnShow();
	}

	public OptionsPopup Init (bool isBattleOptions) {
		base.Init();

		// Shown only when AppInfo.DevMode is set and the popup is not opened from battle.
		DebugPanel.SetActive(false);

		if (AppInfo.DevMode && !isBattleOptions) {
			DebugPanel.SetActive(true);
		}

		// Disable Battle Speed if Tutorial has not been completed
		_isTutorialActive = Managers.Mission.TutorialMissionsActive;
		if (_isTutorialActive) {
			// This only swaps the graphics to a disabled look; the handlers below do the actual
			// refusing.
			AutoPlayButton.transform.FindChild("UpGraphics").GetComponent<tk2dSlicedSprite>().SetSprite("btn_blue_dis");
			for (int i = 0; i < BattleSpeedButtons.Length; i++) {
				BattleSpeedButtons[i].transform.FindChild("UpGraphics").GetComponent<tk2dSlicedSprite>().SetSprite("btn_blue_dis");
			}
		}
		return this;
	}

	public void OnMusicChange(tk2dUIToggleButton button) {
		Managers.Player.MusicSetting = button.IsOn;
	}

	public void OnSoundChange(tk2dUIToggleButton button) {
		Managers.Player.SoundSetting = button.IsOn;
	}

	public void OnVFXChange(tk2dUIToggleButton button) {
		Managers.Player.VfxSetting = button.IsOn;
	}

	public void OnAutoPlayChange(tk2dUIToggleButton button) {
		if (_isTutorialActive && button.IsOn) {
			Managers.Popup.Message("Keep playing Adventure mode to unlock this feature!", null, null, 4);
			// Reverts the toggle, and the return skips the write, so the stored setting keeps its
			// previous value.
			button.IsOn = false;
			return;
		}
		Managers.Player.AutoPilotSetting = button.IsOn;
	}

	public void OnAutoDeckChange(tk2dUIToggleButton button) {
		Managers.Player.AutoDeckSetting = button.IsOn;
	}

	public void OnAutoComboChange(tk2dUIToggleButton button) {
		Managers.Player.AutoComboSetting = button.IsOn;
	}

	public void OnBattleSpeedChange(tk2dUIToggleButtonGroup group) {
		if (_isTutorialActive && group.SelectedIndex != 0) {
			Managers.Popup.Message("Keep playing Adventure mode to unlock this feature!", null, null, 4);
			// Forces the first option during the tutorial; the stored speed is not written on this
			// path.
			group.SelectedIndex = 0;
		} else {
			// Two to the power of the index: 0 gives 1, 1 gives 2, 2 gives 4, rounded to the
			// stored integer.
			Managers.Player.CombatSpeedSetting = Mathf.RoundToInt(
				Mathf.Pow(2, group.SelectedIndex)
			);
		}
		// Runs on both paths, so after a refusal the first button is the disabled one.
		for (int i = 0; i < BattleSpeedButtons.Length; i++) {
			BattleSpeedButtons[i].enabled = i != group.SelectedIndex;
		}
	}

	public void OnResearchNotifToggle(tk2dUIToggleButton button) {
		Managers.Player.ResearchNotifSetting = button.IsOn;
		Debug.Log("Research Notif:" + button.IsOn);
	}

	public void OnEnergyNotifToggle(tk2dUIToggleButton button) {
		Managers.Player.EnergyNotifSetting = button.IsOn;
		Debug.Log("Energy Notif:" + button.IsOn);
	}
	public void OnPlayerReset() {
		// Asks for confirmation first; only the YES action clears the credentials and then asks
		// the player to restart.
		CallToActionPopup popup = Managers.Popup.Load<CallToActionPopup>();
		popup.Init(
			"Are You Sure?", 
			"Clear current player data?", 
			"YES"
		);
		popup.setOnAction((CallToActionPopup x) => {
			Managers.Authentication.ResetCredentials();
			Managers.Popup.Message("Player reset. Restart the game.");
			return;
		});
		
		popup.Show();
	}
}
