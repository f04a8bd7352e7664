using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace JalneTro.Core.Settings
{
    /// <summary>
    /// Keeps each settings key as one JSON file ("key.json") in a folder; lists are stored as JSON
    /// arrays inside the string value.
    /// </summary>
    public class FileSettingsStorage : ISettingsStorage
    {
        private readonly string _folder;

        public FileSettingsStorage(string folder)
        {
            _folder = folder;
        }

        public string SerializeList(List<string> listOfItems)
        {
            return JsonConvert.SerializeObject(listOfItems);
        }

        public List<string> DeserializeList(string serializedList)
        {
            return string.IsNullOrEmpty(serializedList) ? new List<string>() : JsonConvert.DeserializeObject<List<string>>(serializedList);
        }

        /// <summary>
        /// Writes to a temporary file first, so a reader never sees a half written file.
        /// </summary>
        public void Save(string key, Dictionary<string, string> settings)
        {
            Directory.CreateDirectory(_folder);
            var path = GetPath(key);
            var tempPath = path + ".tmp";
            File.WriteAllText(tempPath, JsonConvert.SerializeObject(settings, Formatting.Indented));
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(tempPath, path);
        }

        /// <summary>
        /// A missing or unreadable file gives an empty dictionary, so all settings take their
        /// defaults.
        /// </summary>
        public Dictionary<string, string> Load(string key)
        {
            var path = GetPath(key);
            try
            {
                if (File.Exists(path))
                {
                    return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
                }
            }
            catch (IOException)
            {
            }
            catch (JsonException)
            {
            }

            return new Dictionary<string, string>();
        }

        private string GetPath(string key)
        {
            return Path.Combine(_folder, key + ".json");
        }
    }
}
