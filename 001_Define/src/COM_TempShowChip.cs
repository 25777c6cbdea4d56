/*
 * Chip counter that switches on click between the number and a localized placeholder; SetChip
 * updates the last instance to run Awake and does nothing when none exists.
 */
using UnityEngine;

public class COM_TempShowChip : GameBehaviour {

	private static COM_TempShowChip Inst = null;

	public UILabel labelChip;

	private long currentChip;

	private bool isShowChip;

    protected override void Awake() {
        base.Awake();

		Inst = this;
    }

	public void OnClick_Button() {

		this.isShowChip = !this.isShowChip;

		if (this.isShowChip) {
			this.labelChip.text = this.currentChip.ToString();
		}
		else {
			this.labelChip.text = LanguageTable.Inst.Get("ingame:chat01", null);
		}
	}

	public void updateChip() {
		// While hidden, the value is only stored, and it appears on the next toggle.
		if(isShowChip)
		{
			this.labelChip.text = this.currentChip.ToString();
		}
	}

	public static void SetChip(long chip) {
		if (Inst == null) {
			return;
		}
		Inst.currentChip = chip;
		Inst.updateChip();
	}
}
