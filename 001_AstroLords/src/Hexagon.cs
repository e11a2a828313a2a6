/*
 * One hex of an asteroid's map: its place (ring "line" from the centre, "linePosition" along the
 * ring) and whether it is a resource hex, which the main building's level opens. A click on it
 * goes to the HexBuilder that made it.
 */
using UnityEngine;

public class Hexagon : MonoBehaviour
{
    public int line;
    public int linePosition;

    private HexBuilder _builder;

    public bool IsResourceHex { get; private set; }

    /// <summary>
    /// The main building level that opens the resource hex.
    /// </summary>
    public int OpeningLevel { get; private set; }

    public void Init(HexBuilder builder, int hexLine, int hexLinePosition)
    {
        _builder = builder;
        line = hexLine;
        linePosition = hexLinePosition;
        name = string.Format("Hex_{0}_{1}", hexLine, hexLinePosition);
    }

    public void SetResourceHexType(int openingLevel)
    {
        IsResourceHex = true;
        OpeningLevel = openingLevel;
    }

    public void SetCommonHexType()
    {
        IsResourceHex = false;
        OpeningLevel = 0;
    }

    private void OnClick()
    {
        if (_builder != null)
        {
            _builder.OnHexClicked(this);
        }
    }
}
