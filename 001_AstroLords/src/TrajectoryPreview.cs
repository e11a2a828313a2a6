/*
 * Draws a great-circle path on a sphere with one of two LineRenderers, one for the actual
 * trajectory and one for the planned one, through a singleton set in Awake. Show steps from a
 * start latitude and longitude along a bearing in equal edges, and Hide turns the chosen line off.
 * ShowTrajectoryPlan uses AsteroidMovementView state to decide whether the planned line is drawn.
 */
using UnityEngine;


    public class TrajectoryPreview : MonoBehaviour
    {
	    [SerializeField]
        LineRenderer _trajectoryLine;
        [SerializeField]
        LineRenderer _trajectoryProjectLine;
        [SerializeField]
        float Distance = 100f;
        [SerializeField]
        float DistancePerEdge = 1f;


        public static TrajectoryPreview Instance { get; private set; } 
        void Awake() { Instance = this; }

        public static void Show(float lattitude, float longitude, float bearing, float radius, bool isProjectOrActual)
        {
	        var line  = isProjectOrActual ? Instance._trajectoryProjectLine : Instance._trajectoryLine;
            line.gameObject.SetActive(true);
            // The point count is Distance divided by DistancePerEdge, rounded. With the defaults,
            // 100 / 1 gives 100 points.
            var edges = Mathf.RoundToInt(Instance.Distance/Instance.DistancePerEdge);
            line.SetVertexCount(edges);
            var curLongitude = longitude;
            var curLatitude = lattitude;
            // Each point lies DistancePerEdge beyond the previous one along the same bearing and
            // becomes the start of the next step. The starting position itself is not drawn.
            for (int i = 0; i < edges; i++)
            {
                float curX;
                float curY;
                GeometryUtils.getDestinationPoint(curLatitude, curLongitude, bearing, Instance.DistancePerEdge,radius, out curY, out curX);
                var pos = GeometryUtils.getSphereLocation(curX,curY,radius);
                line.SetPosition(i, pos);
                curLongitude = curX;
                curLatitude = curY;
            }
        }

        public static void Hide(bool isProjectOrActual)
        {
            // Returns without action when no instance has woken yet.
            if (Instance ==null) return;
	        var line  = isProjectOrActual ? Instance._trajectoryProjectLine : Instance._trajectoryLine;
	        line.gameObject.SetActive(false);
        }

	    public static void ShowTrajectoryPlan()
	    {
			// Without an own selected base that has movement, or without a planned maneuver, the
			// plan line is hidden.
			if(!AsteroidMovementView.OwnBaseSelected || AsteroidMovementView.OwnSelectedBase.Movement == null)
			{
				TrajectoryPreview.HideTrajectoryPlan();
	            return;
	        }

			var baseInfo = AsteroidMovementView.SelectedBase;
			var oBaseInfo = baseInfo.movementStorage;
			if(AsteroidMovementView.plannedManeuver == null)
			{
				TrajectoryPreview.HideTrajectoryPlan();
				return;
			}

			// The plan is drawn only when there is no current maneuver, or the current one has
			// zero end speed and zero speed shift; it uses the planned maneuver's end bearing.
			// Otherwise the line is left as it was.
			if (AsteroidMovementView.OwnSelectedBase.Movement.CurrManeur == null ||
			    (AsteroidMovementView.OwnSelectedBase.Movement.CurrManeur.EndSpeed == 0 &&
			     AsteroidMovementView.OwnSelectedBase.Movement.CurrManeur.SpeedShift == 0))
			    TrajectoryPreview.Show(baseInfo.latitude, baseInfo.longitude, AsteroidMovementView.plannedManeuver.EndBearing,
			                           OortHighlightManager.Instance.Radius, true);
	    }

	    public static void HideTrajectoryPlan()
	    {
		    TrajectoryPreview.Hide(true);
	    }
    }
