using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Selvivik.Common.Helper
{
    /// <summary>
    /// XML serialization of the models, element reads and writes of hand-written XML, and copies
    /// of cookie containers.
    /// </summary>
    public static class XmlHelper
    {
        public static T Deserialize<T>(string xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xml))
                return (T)serializer.Deserialize(reader);
        }

        public static string Serialize(object value)
        {
            var serializer = new XmlSerializer(value.GetType());
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>The XML indented one element a line; text that is not XML is returned as it is.</summary>
        public static string ReAlignxml(string xml)
        {
            try
            {
                return XDocument.Parse(xml).ToString();
            }
            catch (XmlException)
            {
                return xml;
            }
        }

        public static void AppendElement(XmlWriter writer, string name, string value)
        {
            writer.WriteElementString(name, value ?? string.Empty);
        }

        public static void AppendElement(XmlWriter writer, string name, int value)
        {
            writer.WriteElementString(name, XmlConvert.ToString(value));
        }

        public static void AppendElement(XmlWriter writer, string name, bool value)
        {
            writer.WriteElementString(name, XmlConvert.ToString(value));
        }

        /// <summary>Reads the text of the element with this name, at the reader's position.</summary>
        public static string GetString(XmlReader reader, string name)
        {
            return reader.ReadElementContentAsString(name, string.Empty);
        }

        public static int GetInt(XmlReader reader, string name)
        {
            return XmlConvert.ToInt32(GetString(reader, name));
        }

        public static bool GetBoolean(XmlReader reader, string name)
        {
            return XmlConvert.ToBoolean(GetString(reader, name));
        }

        /// <summary>Every cookie the container holds, as sent to its domains under this scheme (http or https).</summary>
        public static CookieCollection GetCookies(CookieContainer container, string scheme)
        {
            var cookies = new CookieCollection();
            var table = (Hashtable)typeof(CookieContainer).GetField("m_domainTable", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(container);
            foreach (string key in new ArrayList(table.Keys))
            {
                string domain = key.TrimStart('.');
                cookies.Add(container.GetCookies(new Uri(scheme + "://" + domain + "/")));
                cookies.Add(container.GetCookies(new Uri(scheme + "://www." + domain + "/")));
            }
            return cookies;
        }

        /// <summary>A new container holding copies of every cookie of the given one.</summary>
        public static CookieContainer DeepClone(CookieContainer container, string scheme)
        {
            var clone = new CookieContainer();
            foreach (Cookie cookie in GetCookies(container, scheme))
                clone.Add(new Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain) { Secure = cookie.Secure, HttpOnly = cookie.HttpOnly, Expires = cookie.Expires });
            return clone;
        }
    }
}
