/*
 * Describes the batch form of a connect input: shared settings, batch-level commands (plain or
 * outcome-filtered) and a list of connect entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace JalneTro.Shared.Connect
{
    [Serializable]
    public class JalneTroConnectBatch
    {
        [DataMember]
        public const string Namespace = "http://schema.connect.example/JalneTroConnectBatch/1";

        /// <summary>
        /// Settings and Commands start empty rather than null. Entries stays null until it is set
        /// or deserialized.
        /// </summary>
        public JalneTroConnectBatch()
        {
            Settings = new List<SettingValue>();
            Commands = new List<Command>();
        }

        [XmlArrayItem("Add")]
        public List<SettingValue> Settings { get; set; }

        /// <summary>
        /// XmlSerializer picks the concrete command type by element name. For example, an OnError
        /// element becomes an OnErrorCommandFilter.
        /// </summary>
        [XmlArrayItem("OnSuccess", Type = typeof(OnSuccessCommandFilter))]
        [XmlArrayItem("OnError", Type = typeof(OnErrorCommandFilter))]
        [XmlArrayItem("OnCancel", Type = typeof(OnCancelCommandFilter))]
        [XmlArrayItem("OnExit", Type = typeof(OnExitCommandFilter))]
        [XmlArrayItem("Command", Type = typeof(Command))]
        public List<Command> Commands { get; set; }

        public List<JalneTroConnect> Entries { get; set; }
    }
}
