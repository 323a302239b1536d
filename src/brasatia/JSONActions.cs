/*
 * Reads a JSON settings file and deserializes it with Newtonsoft.Json into Common.
 */
using Newtonsoft.Json;

namespace brasatia
{
    public class JSONActions
    {
        public static Common ReadSettings(string file)
        {
            var jsonFile = File.ReadAllText(file);
            var common = JsonConvert.DeserializeObject<Common>(jsonFile);
            return common;
        }
    }
}
