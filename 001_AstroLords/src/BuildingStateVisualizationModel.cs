/*
 * What the base screen shows over one building: builders at work while a process works on it,
 * working staff while it holds workers, idle staff while it is paused.
 */
using AstroLords.Base;
using AstroLords.Base.Buildings;
using Assets.Scripts.Datatypes;

public class BuildingStateVisualizationModel
{
    public enum StateVisualization
    {
        None,
        Construction,
        WorkersWorking,
        WorkersIdle
    }

    public readonly long BuildingId;
    public readonly StateVisualization Type;
    public readonly int Workers;

    public BuildingStateVisualizationModel(long buildingId, StateVisualization type, int workers)
    {
        BuildingId = buildingId;
        Type = type;
        Workers = workers;
    }

    /// <summary>
    /// The state the building shows now.
    /// </summary>
    public static BuildingStateVisualizationModel Create(IReadonlyBuildingModel building)
    {
        IReadonlyConveyorModel process = building.CurrProcessConveyor;
        if (process != null && building.CurrentProcessType != ProcessType.NORMAL)
        {
            return new BuildingStateVisualizationModel(building.Id,
                process.IsPaused || process.IsInQueue ? StateVisualization.WorkersIdle : StateVisualization.Construction,
                process.AutoPausableWorkersConsumption);
        }
        IReadonlySwitchableBuildingModel switchable = building as IReadonlySwitchableBuildingModel;
        if (switchable != null && switchable.Paused)
        {
            return new BuildingStateVisualizationModel(building.Id, StateVisualization.WorkersIdle, switchable.WorkersConsumptionWhenNotPaused);
        }
        if (building.WorkerConsumption > 0)
        {
            return new BuildingStateVisualizationModel(building.Id, StateVisualization.WorkersWorking, building.WorkerConsumption);
        }
        return new BuildingStateVisualizationModel(building.Id, StateVisualization.None, 0);
    }
}
