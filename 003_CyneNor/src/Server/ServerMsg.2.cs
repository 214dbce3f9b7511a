using System.Xml.Serialization;

namespace CyneNor.Server {
}
