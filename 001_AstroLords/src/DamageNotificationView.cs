/*
 * Spawns floating damage numbers for one hit: a shield number and an HP number stacked one above
 * the other, or a single zero when nothing was dealt. Each label is placed over the hit in screen
 * space and fades out while MoveAndDestroy runs.
 */
using System;
using UnityEngine;

public class DamageNotificationView : FloatingFadingNotification
{
	[SerializeField]
	private UILabel _label;
	
	public static void Create(int damageShield, int damageHP, Vector3 pos)
	{
		Vector3 shownPos = pos;
		// Random jitter of up to 30 units in x and y, so that repeated hits do not overlap
		// exactly.
		shownPos += new Vector3(0.5f - UnityEngine.Random.value, 0.5f - UnityEngine.Random.value, 0) * 60f;

		if (damageShield != 0)
		{
			Create(damageShield, shownPos, true);
			// The HP number is shifted up so it does not cover the shield number.
			shownPos += new Vector3(0.8f, 95, 0);
		}

		if (damageHP != 0)
		{
			Create(damageHP, shownPos, false);
		}

		if (damageShield == 0 && damageHP == 0)
		{
			Create(0, shownPos, false);
		}
	}

	private static void Create(int damage, Vector3 pos, bool shieldDamage)
	{
		// No notification is created at resource quality index 0.
		if (QualityResourcesController.GetCurrResourceQualityInd() == 0)
		{
			return;
		}
		// The sign is flipped, so damage 25 shows "-25" and damage -10 shows "+10". Zero or
		// negative damage is shown green, shield damage blue and HP damage red.
		string message = (-damage).ToString();
		if (-damage > 0)
		{
			message = "+" + message;
		}

		var damageNotification =
			BattleGUIView.Instance.DamageNotificationPrefab.Instantiate(false) as
			DamageNotificationView;

		damageNotification.gameObject.SetActive(true);

		damageNotification.transform.parent = BattleGUIView.Instance.WorldPositionedParent.transform;
		damageNotification.transform.localScale = Vector3.one;

		pos.z = 0;
		damageNotification.transform.position = AstroLords.Battle.BattleCameraController.Instance.camera.WorldToScreenPoint(pos);
		damageNotification._label.text = message;
		damageNotification._label.color = (damage > 0) ? (shieldDamage ? new Color(0, 180/255f, 1) : Color.red) : Color.green;

		var destination = new Vector3(0.08f, 0.18f, 0f) * 300.1f;
		damageNotification.MoveAndDestroy(pos, 3, destination, destination);
	}

	protected override void OnMovingAndDestroyingProgress(float progress)
	{
		// Alpha falls from 1 to 0 as progress goes from 0 to 1.
		_label.alpha = 1 - progress;
	}

    protected override Vector3 TransformToLocalPos(Vector3 pos)
	{
        return GuiPanelAutoPosition.TransformWorldPosToGUIPos(pos, -0.3f);
	}
}
