using System;
using System.IO;
using System.Xml.Serialization;

namespace SolriTor.Utils.Xml
{
    /// <summary>
    /// Saves and loads whole files with XmlSerializer.
    /// </summary>
    public static class SimpleXmlUtil
    {
        /// <summary>
        /// Answers 0 when the file is written, 1 when it can't be.
        /// </summary>
        public static int SaveXml<T>(string path, T obj)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(path))
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, obj);
                }
                return 0;
            }
            catch (Exception ex)
            {
                TraceMgr.TraceError(ex.ToString());
                return 1;
            }
        }

        /// <summary>
        /// Answers null when the file is missing or can't be read as T.
        /// </summary>
        public static T LoadXml<T>(string path) where T : class
        {
            try
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
                }
            }
            catch (Exception ex)
            {
                TraceMgr.TraceError(ex.ToString());
                return null;
            }
        }
    }
}
