/*
 * Holds a map's pixel size, true-north value, zoom sizes and position; it is saved inside the
 * map's XML, and ToString returns it as JSON.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;

namespace FogofDM
{
    [Serializable()]
    public class MapSettings
    {

        public Size Size { get; set; }	// Don't change this
        public int TrueNorth { get; set; }
        public Size ZoomSize { get; set; }
        public Size ZoomSizeOneInch { get; set; }
        public Point Position { get; set; }
        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
