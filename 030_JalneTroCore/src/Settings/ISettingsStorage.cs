/*
 * Declares storage of string dictionaries under a key, plus conversion of string lists to and from
 * a single string.
 */
using System.Collections.Generic;

namespace JalneTro.Core.Settings
{
   public interface ISettingsStorage
   {
      string SerializeList(List<string> listOfItems);

      List<string> DeserializeList(string serializedList);

      void Save(string key, Dictionary<string, string> settings);

      Dictionary<string, string> Load(string key);
   }
}
