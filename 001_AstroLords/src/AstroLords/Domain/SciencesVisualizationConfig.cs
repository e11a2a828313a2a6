/*
 * Layout of the science tree screen: the position of each science ({"positions": {"<name>": {"x",
 * "y"}}}) and the links between sciences ({"links": [{"from": "<name>", "to": "<name>"}]}), kept as
 * the positions of their two ends.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain
{
    public class SciencesVisualizationConfig : BaseDataConfigInfo
    {
        public static SciencesVisualizationConfig Instance { get; private set; }

        public readonly List<Vector2> LinkStarts = new List<Vector2>();
        public readonly List<Vector2> LinkEnds = new List<Vector2>();
        private readonly Dictionary<string, Vector2> _positions = new Dictionary<string, Vector2>();

        public SciencesVisualizationConfig(CommandData data) : base(data)
        {
            Instance = this;
            CommandData positions = data.GetCommandData("positions");
            foreach (string name in positions.GetKeys())
            {
                CommandData position = positions.GetCommandData(name);
                _positions[name] = new Vector2(position.GetFloat("x"), position.GetFloat("y"));
            }
            foreach (CommandData link in ConfigDataReader.ReadObjects(data, "links"))
            {
                LinkStarts.Add(GetPos(link.GetString("from")));
                LinkEnds.Add(GetPos(link.GetString("to")));
            }
        }

        public Vector2 GetPos(string scienceName)
        {
            Vector2 position;
            return _positions.TryGetValue(scienceName, out position) ? position : Vector2.zero;
        }
    }
}
