/*
 * Saves an object as JSON text to a file and reads it back, using Json.NET with default settings.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace SolriTor.Utils
{
    public class  JSonHelper
    {
        /// <summary>
        /// Serialize object to json file.
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="obj">object instances</param>
        /// <param name="filename">path</param>
        public static void SerializeToFile<T>(T obj, string filename)
        {
            try
            {
                // StreamWriter replaces any existing file; any exception here, such as a missing
                // folder, is caught and dropped, and the call returns normally.
                using (StreamWriter sw = new StreamWriter(filename))
                {
                    string output = JsonConvert.SerializeObject(obj);
                    sw.Write(output);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Deserialize object from json file
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="filename">path</param>
        /// <returns>T</returns>
        public static T DeserializeFromFile<T>(string filename)
        {
            // A missing file and an empty file both give default(T), which is null for reference
            // types; malformed JSON still throws from DeserializeObject below.
            if (!File.Exists(filename))
            {
                return default(T);
            }

            string data = string.Empty;
            using (StreamReader sr = new StreamReader(filename))
            {
                data = sr.ReadToEnd();
            }

            if (string.IsNullOrEmpty(data))
            {
                return default(T);
            }

            // Members absent from the JSON keep whatever value the type's constructor gave them.
            return JsonConvert.DeserializeObject<T>(data);
        }
    }
}
