/*
 * JSON shapes for the camera list reply. The reply holds a status string and a data list of
 * cameras, and each camera has an integer id, a name, a type, a Settings object and a Status
 * object. Newtonsoft matches the lower-case snake-case property names to the JSON keys by name, so
 * renaming one means it is no longer filled, without any error. Nearly every setting is kept as a
 * string, and callers must parse it. Filter stands apart, holding action, id and type strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
namespace SecurOs.Contracts
{
    public class Filter
    {
        public string action { get; set; }
        public string id { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// Camera settings as strings; the count properties are read under their dotted names.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// A dotted key cannot be a C# identifier, so JsonProperty maps it. If the key is missing,
        /// the property stays 0.
        /// </summary>
        [JsonProperty("PRESET.name.count")]
        public int PresetNameCount { get; set; }

        [JsonProperty("PRESET.preset.count")]
        public int PresetPresetCount { get; set; }

        /// <summary>
        /// The tour counts use the same mapping. A JSON null here cannot be converted to int and
        /// fails deserialization.
        /// </summary>
        [JsonProperty("TOUR.name.count")]
        public int TourNameCount { get; set; }

        [JsonProperty("TOUR.tour.count")]
        public int TourTourCount { get; set; }

        public string advanced { get; set; }
        public string alarm_rec { get; set; }
        public string arch_days { get; set; }
        public string arch_max_days { get; set; }
        public string aspect_ratio { get; set; }
        public string audio_id { get; set; }
        public string auto_exposure_mode { get; set; }
        public string autoiris { get; set; }
        public string bc_auto { get; set; }
        /// <summary>
        /// Numeric-looking settings such as this one arrive as raw text, and a reader has to parse
        /// them itself.
        /// </summary>
        public string bitrate { get; set; }
        public string blind_level { get; set; }
        public string blind_size { get; set; }
        public string blind_time_zone { get; set; }
        public string blinding { get; set; }
        public string bright { get; set; }
        public string codec { get; set; }
        public string color { get; set; }
        public string compression { get; set; }
        public string contrast { get; set; }
        public string coordinates { get; set; }
        public string deinterlace { get; set; }
        public string desired_fps { get; set; }
        public string disable_shared_ptz_control { get; set; }
        public string exposure_window { get; set; }
        public string flags { get; set; }
        public string flicker { get; set; }
        public string gop { get; set; }
        public string grabber_chan { get; set; }
        public string grabber_format { get; set; }
        public string grabber_ip { get; set; }
        public string grabber_model { get; set; }
        public string grabber_type { get; set; }
        public string hot_alarms_config { get; set; }
        public string hot_rec_fps { get; set; }
        public string hot_rec_time { get; set; }
        public string hue { get; set; }
        public string illumination { get; set; }
        public string irisgain { get; set; }
        public string low_light_mode { get; set; }
        public string md_contrast { get; set; }
        public string md_size { get; set; }
        public string mux { get; set; }
        public string name { get; set; }
        public string post_rec_time { get; set; }
        public string pre_rec_time { get; set; }
        public string ptz_channel { get; set; }
        public string ptz_protocol { get; set; }
        public string rec_fps { get; set; }
        public string resolution { get; set; }
        public string rotate { get; set; }
        public string sat_u { get; set; }
        public string sharpness { get; set; }
        public string short_exposures { get; set; }
        public string telemetry_id { get; set; }

        public string wiper { get; set; }
    }

    public class Status
    {
        /// <summary>
        /// Only enabled and valid are typed bool. The other state fields stay as the text the
        /// server sends.
        /// </summary>
        public bool enabled { get; set; }
        public string focused { get; set; }
        public string priority { get; set; }
        public string recorded { get; set; }
        public string state { get; set; }
        public string unblinded { get; set; }
        public bool valid { get; set; }
    }

    public class SecurOsCamera
    {
        /// <summary>
        /// This id is an integer, while the ids in Filter, in the event data and in users are
        /// strings.
        /// </summary>
        public int id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Null when the camera entry carries no settings object.
        /// </summary>
        public Settings settings { get; set; }
        public Status status { get; set; }
        public string type { get; set; }
    }

    public class SecurOsCamerasResponse
    {
        /// <summary>
        /// Null when the reply has no data key.
        /// </summary>
        public List<SecurOsCamera> data { get; set; }
        public string status { get; set; }
    }
}
