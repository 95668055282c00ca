using System.Xml;
using torbetra.Common.ControlModel;

namespace torbetra.Common.Serializer
{
    /// <summary>
    /// Reads a model (a Report) from its file.
    /// </summary>
    public interface IModelLoader
    {
        Report Deserialize(XmlTextReader source);
    }
}
