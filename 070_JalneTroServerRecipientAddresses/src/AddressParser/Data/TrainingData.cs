/*
 * Holds one labelled example, an input string and its expected token categories, and loads all
 * examples from the embedded JSON.
 */
using Newtonsoft.Json;

namespace JalneTro.Server.RecipientAddresses.AddressParser.Data
{
    public class TrainingData
    {
        public string In { get; set; }
        public TokenCategory[] Tokens { get; set; }
        

        public static TrainingData[] LoadTrainingData()
        {
            return JsonConvert.DeserializeObject<TrainingData[]>(Resources.Resources.TrainingData);
        }
    }
}
