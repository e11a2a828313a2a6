/*
 * On Init, fits a window to a fraction of screen height. It scales the background's Y scale, the
 * footers' Y positions, the clip heights of clipped panels and their scrollbar backs, each by
 * windowHeight over Screen.height, which equals _screenHeightK.
 */
using System.Collections.Generic;
using UnityEngine;

//Set window panel height by screen height.
public class PanelStretchBehaviour : BaseBehaviour {
	[SerializeField] Transform _trPanelContrainer;
	[SerializeField] Transform[] _trFooters;
	[SerializeField] float _screenHeightK = 0.8f;

	public override void Init() {
		base.Init();
		
		_trPanelContrainer = (null == _trPanelContrainer) ? transform : _trPanelContrainer;
		
		// On a 1000 px screen with 0.8, this is 800. A background Y scale of 500 then becomes 400.
		float windowHeight = (Screen.height * _screenHeightK);
		
		//window background
		float newHeight;
		// The background is looked up under this transform, not under the container, and it must
		// exist.
		Transform windowBackground = GameObjectUtils.childByName(transform, "WindowBackground");
		GameObjectUtils.setYScale(windowBackground, windowHeight * windowBackground.localScale.y / Screen.height);
		
		//footers
		foreach (Transform tr in _trFooters) {
			newHeight = windowHeight * tr.localPosition.y / Screen.height;
			GameObjectUtils.setLocalYPosition(tr, newHeight);
		}
		
		//panels
		List<UIPanel> panels = GameObjectUtils.getComponentsInChilds<UIPanel>(_trPanelContrainer); 
		Vector4 clipRange;
		UIDraggablePanel draggablePanel;
		foreach (var panel in panels) {
			// Unclipped panels have no clip range to resize.
			if (UIDrawCall.Clipping.None == panel.clipping) {
				continue;
			}
			
			clipRange = panel.clipRange;
			newHeight = windowHeight * clipRange.w / Screen.height;
			// The clip centre is set to minus half the height, so the top edge stays at the panel
			// origin. For example, a height of 400 gives -200.
			clipRange.y = -newHeight * 0.5f;
			clipRange.w = newHeight;
			panel.clipRange = clipRange;
			
			draggablePanel = panel.GetComponent<UIDraggablePanel>();
			if (null == draggablePanel || null == draggablePanel.verticalScrollBar) {
				continue;
			}
			
			// The scrollbar background's Y scale is set to the new clip height.
			GameObjectUtils.setYScale(GameObjectUtils.recursiveChildByName(draggablePanel.verticalScrollBar.transform, "scrollBack"), newHeight);
		}
	}
}
