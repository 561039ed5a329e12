using UnityEngine;

// The line to the chosen map: shown and textured per map just as the earth icon.
public class MapLine : EarthIcon
{
}
