/*
 * Each frame, mirrors either PvP stamina or regular energy into a progress bar and a recharge
 * countdown. Both views are optional, and each one is updated only when its value has changed.
 */
using UnityEngine;

public class EnergyTimerView : MonoBehaviour
{
	public tk2dUIProgressBar EnergyProgressBar;
	public TMPro.TextMeshPro EnergyTimerText;
	public bool PVPEnergy;

	/// <summary>
	/// It starts at -1 so that the first frame always refreshes the text.
	/// </summary>
	private int RechargeTime = -1;

	void Update ()
	{
		if(Managers.Player == null) {
			return;
		}

		int value = PVPEnergy? Managers.Player.Stamina : Managers.Player.Energy;
		int max = PVPEnergy? Managers.Player.MaxStamina : Managers.Player.MaxEnergy;
		int rechargeTimeLeft = PVPEnergy? Managers.Player.StaminaRechargeTimeLeft : Managers.Player.EnergyRechargeTimeLeft;

		if(EnergyProgressBar != null)
		{
			if(EnergyProgressBar.Value != value || EnergyProgressBar.MaxValue != max) 
			{
				EnergyProgressBar.MinValue = 0;
				EnergyProgressBar.MaxValue = max;
				EnergyProgressBar.Value = value;
			}
		}

		if(EnergyTimerText != null && RechargeTime != rechargeTimeLeft)
		{
			RechargeTime = rechargeTimeLeft;
			if(RechargeTime > 0)
			{
				EnergyTimerText.gameObject.SetActive(true);
				// Hours are dropped and the remaining seconds are shown as minutes:seconds, so
				// 3725 shows as "2:05". A time of zero or less hides the text.
				EnergyTimerText.text = string.Format("{0:D}:{1:D2}", ((RechargeTime % 3600) / 60), (RechargeTime % 60));
			}
			else
			{
				EnergyTimerText.gameObject.SetActive(false);
			}
		}
    }
}
