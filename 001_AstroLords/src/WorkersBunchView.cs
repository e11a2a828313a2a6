/*
 * A group of workers standing at a building of the shown base, showing the building's state.
 */
using UnityEngine;

public class WorkersBunchView : MonoBehaviour
{
    public BuildingStateVisualizationModel Model { get; private set; }

    public void Show(BuildingStateVisualizationModel model, Transform building)
    {
        Model = model;
        transform.position = building.position;
        name = string.Format("Workers_{0}_{1}", model.BuildingId, model.Type);
    }
}
