/*
 * The hangar's TypedAppFacade. HangarController builds it with the controller, scene view, UI
 * controller and drag-and-drop controller, and static accessors expose these through the stored
 * instance. Activation refreshes the hangar and store before the base activation runs.
 */
using AstroLords.Hangar;
using AstroLords.Services;
using AstroLords.UI.Hangar;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class HangarFacade : TypedAppFacade<HangarFacade>
{
    private readonly HangarController _controller;
    private readonly HangarView _view;
    private readonly HangarUiController _uiController;
    private readonly DragDropController _dragDropController;


    public HangarFacade(HangarController controller, HangarView view, HangarUiController uiController,
        DragDropController dragDropController)
        : base(BindingHangarModel.Instance, uiController.gameObject, HangarService.Instance)
    {
        _instance = this;
        _controller = controller;
        _view = view;
        _uiController = uiController;
        _dragDropController = dragDropController;
    }
    /// <summary>
    /// controller and uiController return null when no facade exists; view and dragDropController
    /// read the instance directly and need one to exist.
    /// </summary>
    public static HangarController controller { get { return _instance != null ? _instance._controller : null; } }
    public static HangarView view { get { return _instance._view; } }
    public static HangarUiController uiController { get { return _instance == null ? null : _instance._uiController; } }
    public static DragDropController dragDropController { get { return _instance._dragDropController; } }


    protected override void acivate()
    {
        HangarService.Instance.updateHangarAndStore();
        base.acivate();
    }
}
