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

                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }

        }

        public void Serialize(XmlTextWriter writer, Report report)
        {
            NetDataContractSerializer ser = new NetDataContractSerializer();

            using (writer)
            {
                ser.WriteObject(writer, report);
            }

        }
        
        public Report Deserialize(string source)
        {
            NetDataContractSerializer ser = new NetDataContractSerializer();

            return (Report)ser.ReadObject(XmlReader.Create(new StringReader(source)));
        }

        public Report Deserialize(TextReader source)
        {
            NetDataContractSerializer ser = new NetDataContractSerializer();

            return (Report)ser.ReadObject(XmlReader.Create(source));
        }

        public Report Deserialize(XmlTextReader source)
        {
            NetDataContractSerializer ser = new NetDataContractSerializer();

            return (Report)ser.ReadObject(source);
        }

    }
}
