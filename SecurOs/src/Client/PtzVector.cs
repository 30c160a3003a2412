/*
 * Mutable holder of pan, tilt and zoom speeds; the constructor takes them in pan, tilt, zoom
 * order.
 */
namespace SecurOs.Client
{
    public class PtzVector
    {
        /// <summary>
        /// The argument order (pan, tilt, zoom) differs from the order in which the properties are
        /// declared.
        /// </summary>
        public PtzVector(int pan, int tilt, int zoom)
        {
            PanSpeed = pan;
            TiltSpeed = tilt;
            ZoomSpeed = zoom;
        }
        public int ZoomSpeed { get; set; }
        public int PanSpeed { get; set; }
        public int TiltSpeed { get; set; }
    }
}
