/*
 * Turns a Report to and from XML with NetDataContractSerializer, which writes .NET type names into
 * the data. Every read goes through ModelBinder. It resolves each named type and refuses any type
 * outside the model assembly, lists of allowed types and a small set of plain value types, so a
 * document naming other types fails with a SerializationException. The string Serialize form
 * decodes the written bytes as UTF-8. The XmlTextWriter form disposes the caller's writer when
 * done.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.IO;
using torbetra.Common.ControlModel;
using System.Xml;
using System.Runtime.Serialization.Json;

namespace torbetra.Common.Serializer
{
    public class FormSerializer : IModelLoader
    {
        public  string  Serialize(Report report)
        {
            NetDataContractSerializer ser = new  NetDataContractSerializer();

            using (MemoryStream memoryStream = new MemoryStream())
            {
                ser.WriteObject(memoryStream, report);

                // The serializer writes UTF-8 to the stream, so this decoding yields XML text that
                // Deserialize(string) can read back.
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }

        }

        public void Serialize(XmlTextWriter writer, Report report)
        {
            NetDataContractSerializer ser = new NetDataContractSerializer();

            // The using block disposes the writer that was passed in, so the caller cannot write
            // to it afterwards.
            using (writer)
            {
                ser.WriteObject(writer, report);
            }

        }
        
        public Report Deserialize(string source)
        {
            NetDataContractSerializer ser = new NetDataContractSerializer() { Binder = new ModelBinder() };

            return (Report)ser.ReadObject(XmlReader.Create(new StringReader(source)));
        }

        public Report Deserialize(TextReader source)
        {
            NetDataContractSerializer ser = new NetDataContractSerializer() { Binder = new ModelBinder() };

            return (Report)ser.ReadObject(XmlReader.Create(source));
        }

        public Report Deserialize(XmlTextReader source)
        {
            NetDataContractSerializer ser = new NetDataContractSerializer() { Binder = new ModelBinder() };

            return (Report)ser.ReadObject(source);
        }

        /// <summary>
        /// A model names only the model's own types, lists of them and plain values; any other type
        /// is refused before it is made.
        /// </summary>
        private class ModelBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // "0" stands for the core library, as the writer shortens it.
                Type type = Type.GetType(assemblyName == "0" ? typeName : typeName + ", " + assemblyName, true);
                if (!Allowed(type))
                    throw new SerializationException("Тип не относится к модели: " + type.FullName);
                return type;
            }

            private static bool Allowed(Type type)
            {
                // A List<T> passes exactly when T does: List<string> passes, while List<object>
                // fails because object is neither in the model assembly nor in the plain set.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    return Allowed(type.GetGenericArguments()[0]);
                return type.Assembly == typeof(Report).Assembly || type.IsPrimitive || type == typeof(string)
                    || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(StringCollection);
            }
        }

    }
}
