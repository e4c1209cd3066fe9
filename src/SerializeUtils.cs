/*
 * Converts objects to and from XML with XmlSerializer. Deserialize parses the text into a DOM
 * first and reads the object from it, while Serialize writes indented UTF-8 into memory and
 * returns it as a string.
 */
namespace ZALNERA.SSO.Utility
{
    using System.Xml;
    using System.Xml.Serialization;
    using System.IO;
    using System.Text;

    /// <summary>
    /// 序列化工具类
    /// </summary>
    public class SerializeUtils
    {
        /// <summary>
        /// 反序列化实体类
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="data">反序列化的对象</param>
        /// <returns>返回一个反序列化的实体对象</returns>
        public static T Deserialize<T>(string data)
        {
            try
            {
                XmlDocument xmlDom = new XmlDocument();
                // With no resolver set, external DTDs and entities referenced by the input are not
                // fetched.
                xmlDom.XmlResolver = null;
                xmlDom.LoadXml(data);
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                T loadedClass = (T)serializer.Deserialize(new XmlNodeReader(xmlDom));
                return loadedClass;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 序列化实体类型
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="info">实例化的实体类型</param>
        /// <returns>返回序列化之后的XML格式</returns>
        public static string Serialize<T>(T info)
        {
            try
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace keeps XmlSerializer from adding
                // xsi and xsd namespace declarations to the root element.
                ns.Add("", "");
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                MemoryStream stream = new MemoryStream();
                XmlWriterSettings setting = new XmlWriterSettings();
                // Written without a byte order mark, so the returned string does not start with
                // one.
                setting.Encoding = new UTF8Encoding(false);
                setting.Indent = true;
                using (XmlWriter xWriter = XmlWriter.Create(stream, setting))
                {
                    serializer.Serialize(xWriter, info, ns);
                }
                // The writer has been disposed by this point, so all output is flushed into the
                // stream before it is read.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
            catch
            {
                throw;
            }
        }		
    }
}
