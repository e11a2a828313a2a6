/*
 * Draws server-sent debug shapes for a limited time. The constructor converts the millisecond
 * duration to seconds. It flattens line segments into consecutive point pairs and circles into
 * parallel center and radius lists. Execute walks those lists and draws each shape in white.
 */
using System.Collections.Generic;
using AstroLords.Battle;
using Battle;
using Battle.BattleEvents;
using UnityEngine;

namespace Battle.BattleEvents
{
    public class EventDrawDebugGeometry : BattleEvent
    {
        private List<Vector2> _linePts;
        private List<Vector2> _circleCenters;
        private List<float> _circleRadiuses;
        private float _duration;

        public EventDrawDebugGeometry(Astrolords.Datatypes.CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            CommandDeserializer.Deserialize(this, data);
            // Example: a duration of 1500 becomes 1.5 seconds.
            _duration = 0.001f * data.GetInt("duration");

            _circleCenters = new List<Vector2>();
            _circleRadiuses = new List<float>();
            if (data.ContainsKey("circles"))
            {
                var circles = data.GetArray("circles");
                foreach (Astrolords.Datatypes.CommandData circle in circles)
                {
                    _circleRadiuses.Add(circle.GetFloat("radius"));
                    _circleCenters.Add(circle.GetVector2("xy"));
                }
            }

            // Each line adds two points, start then end, so the count is always even and Execute
            // steps by two.
            _linePts = new List<Vector2>();
            if (data.ContainsKey("lines"))
            {
                var lines = data.GetArray("lines");
                foreach (Astrolords.Datatypes.CommandData line in lines)
                {
                    _linePts.Add(line.GetVector2("xy0"));
                    _linePts.Add(line.GetVector2("xy1"));
                }
            }
        }

        public override void Execute()
        {
            for (int i = 0; i < _linePts.Count; i += 2)
            {
                Debug.DrawLine(_linePts[i], _linePts[i + 1], Color.white, _duration);
            }
            // Centers and radiuses are added in pairs, so the same index is valid in both lists.
            for (int i = 0; i < _circleCenters.Count; i++)
            {
                DebugPanel.DrawCircle(_circleCenters[i], _circleRadiuses[i], Color.white, _duration);
            }
        }
    }
}
