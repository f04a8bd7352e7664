/*
 * Defines XML-serializable commands, each a name plus key/value parameters, and outcome filters
 * (success, cancel, error, exit) that hold nested command lists. CommonCommands builds the default
 * command lists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalneTro.Shared.Connect
{
    [Serializable]
    public class Command
    {
        /// <summary>
        /// The parameterless constructor lets XmlSerializer create instances. It leaves Parameters
        /// null.
        /// </summary>
        public Command() { }
        /// <summary>
        /// Copies each dictionary pair into a SettingValue, in enumeration order. A null dictionary
        /// throws at parameters.Count.
        /// </summary>
        public Command(string name, IDictionary<string, string> parameters)
        {
            Name = name;
            Parameters = new List<SettingValue>(parameters.Count);
            foreach (var p in parameters)
                Parameters.Add(new SettingValue { Key = p.Key, Value = p.Value });
        }

        /// <summary>
        /// Name is written as an attribute of the command element, not as a child element.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Each parameter is written as an "Add" element inside the Parameters element.
        /// </summary>
        [XmlArrayItem("Add")]
        public List<SettingValue> Parameters { get; set; }
    }

    public abstract class CommandFilter : Command
    {
        /// <summary>
        /// Nested commands appear as repeated Command elements directly under the filter element,
        /// with no wrapper element.
        /// </summary>
        [XmlElement("Command")]
        public List<Command> Commands { get; set; }
    }

    public class OnSuccessCommandFilter : CommandFilter { }

    public class OnCancelCommandFilter : CommandFilter { }

    public class OnErrorCommandFilter : CommandFilter { }

    public class OnExitCommandFilter : CommandFilter { }

    public static class CommonCommands
    {
        public static List<Command> UiDefaultCommands()
        {
            return new List<Command> { new Command("DefaultProcess", new Dictionary<string, string>() { {"Start", "true"} }) };
        }

        public static List<Command> ApiSingleNewDocumentCommands()
        {
            return new List<Command> { new Command("DefaultProcess", new Dictionary<string, string>() { {"Start", "true"} }) };
        }

        public static List<Command> ApiSingleUpdateDocumentCommands(string documentLocation)
        {
            // The list order puts SaveAs to documentLocation before DefaultProcess starts.
            return new List<Command> { new Command("SaveAs", new Dictionary<string, string>() { { "Filename", documentLocation } }),
                                       new Command("DefaultProcess", new Dictionary<string, string>() { {"Start", "true"} }) };
        }
    }
}
