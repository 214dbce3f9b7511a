namespace CyneNor.Server {
}
