/*
 * Shows a text, such as "+3" for a count, and an entity icon at a world point. The base class then
 * moves and destroys the notification while the fade callback lowers its alpha.
 */
using AstroLords.Battle;
using UnityEngine;

public class SurpriseNotificationView : BattleFloatingFadingNotification 
{
	[SerializeField] private UILabel _label;

	[SerializeField] private UISprite _pic;

    [SerializeField] private UISprite _bouble;
	
	public static void Create(EntityType type, int count, Vector3 pos)
    {		
		Create(type, "+" + count, pos);
	}
	
	public static void Create(EntityType type, string name, Vector3 pos)
    {		
		var obj = ClassUtils.Instantiate(BattleGUIView.Instance.SurpriseNotificationPrefab, false) as SurpriseNotificationView;
		obj.transform.parent = BattleGUIView.Instance.WorldPositionedParent.transform;
		obj.transform.localScale = Vector3.one;
		pos.z = 0;
		// z is zeroed before projecting, and the resulting screen point is used directly as the
		// position under WorldPositionedParent.
		obj.transform.position = BattleCameraController.Instance.camera.WorldToScreenPoint(pos);		
		obj._label.text = name;		
		obj._pic.spriteName = AtlasManager.GetEntityPicName(type, true);
        // The bubble sprite is optional. It is shown only for shell-category entities.
        if (obj._bouble != null)
        {
            if (Entity.EntityTypeToCategory(type) == EntityCategory.Shell)
            {
                obj._bouble.gameObject.SetActive(true);
                obj._bouble.spriteName = AtlasManager.GetWeaponBubblePicName(type);
            }
            else            
                obj._bouble.gameObject.SetActive(false);            
        }
        // The last vector works out to (24.008, 54.018, 0).
        obj.MoveAndDestroy(pos, 3f, Vector3.zero, new Vector3(0.08f, 0.18f, 0)*300.1f);		
	}
	
	protected override void OnMovingAndDestroyingProgress(float progress)
    {
		// Alpha falls linearly with progress: at 0.25, the label, icon and bubble are at 0.75.
		_label.alpha = 1 - progress;
		_pic.alpha = 1 - progress;
        if(_bouble!=null)
            _bouble.alpha = 1 - progress;
	}
}
