// Stands in for Unity IAP (UnityEngine.Purchasing): src/ only names the namespace.
namespace UnityEngine.Purchasing
{
    /// <summary>Placeholder so the namespace exists.</summary>
    internal static class NamespacePlaceholder { }
}
