// WIP base
public class BuildingStateVisualizationModel
{
}
