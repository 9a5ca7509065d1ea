// Stands in for the BackEnd server SDK (namespace BackEnd): src/ only names the namespace.
namespace BackEnd
{
    /// <summary>Placeholder so the namespace exists.</summary>
    internal static class NamespacePlaceholder { }
}
