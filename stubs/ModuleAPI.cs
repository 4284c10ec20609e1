// Stands in for the namespace ModuleAPI of the RFID reader SDK (see ModuleTech.cs). Several files of src name it
// with `using` and use nothing from it; a namespace is only seen from another assembly when it holds a type.
namespace ModuleAPI
{
    internal static class NamespaceOnly
    {
    }
}
