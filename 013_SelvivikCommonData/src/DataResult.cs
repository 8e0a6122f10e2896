/*
 * Carries the outcome of a data operation (a success flag, a numeric code, a message and an
 * exception) and converts it to and from XML. The int constructor derives success from the code,
 * and the exception constructor marks failure. WriteXml writes the four values and then an Object
 * element holding any nested serializable payload, and ReadXml reads the values back in that same
 * order.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Selvivik.Common.Data
{
    public class DataResult : IXmlSerializable
    {
        public bool Success = true;
        public int Number = 1;
        public string Message = "";
        public Exception Exception;

        public IXmlSerializable Object;
        public object Result { get; set; }

        public DataResult()
        {
        }

        public DataResult(Exception ex)
        {
            Success = false;
            Number = 0;
            Message = ex.Message;

            Exception = ex;
        }

        public DataResult(int returnCode)
        {
            // A code of zero or below counts as failure: 1 gives Success true, while 0 or -1 give
            // false.
            Success = returnCode > 0;
            Number = returnCode;
            Message = "";
            Exception = null;
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // The reader must sit on the Result start element, or reading stops with an exception
            // naming what was found instead.
            if (reader.NodeType != XmlNodeType.Element || !reader.Name.Equals("Result"))
                throw new Exception($"Result Element was expected but {reader.Name} {reader.NodeType} was found.");
            // ReadXml skips the Object element that WriteXml emits without restoring its payload.
            reader.ReadStartElement("Result");
            Success = XmlHelper.GetBoolean(reader, "Success");
            Number = XmlHelper.GetInt(reader, "Number");
            Message = XmlHelper.GetString(reader, "Message");
            // Only the formatted text comes back, wrapped in a new Exception, so after reading
            // Exception is never null.
            Exception = new Exception(XmlHelper.GetString(reader, "Exception"));
            if (reader.IsStartElement("Object"))
                reader.Skip();
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            XmlHelper.AppendElement(writer, "Success", Success);
            XmlHelper.AppendElement(writer, "Number", Number);
            XmlHelper.AppendElement(writer, "Message", Message);
            XmlHelper.AppendElement(writer, "Exception", Logger.FormatException(Exception));
            // The Object element is written even when Object is null, as an empty element.
            writer.WriteStartElement("Object");
            if (Object != null)
            {
                try
                {
                    Object.WriteXml(writer);
                }
                catch (Exception ex)
                {
                    // The payload's runtime type name is added to the message, and the original
                    // error is kept as the inner exception.
                    throw new Exception("Exception serializing DB.Result.Object property of type " + Object.GetType().FullName + ":  " + ex.Message, ex);
                }
            }
            writer.WriteEndElement();
        }

        #endregion
    }
}
