// Stands in for CS-Script's string helpers (namespace CSScripting): only IsEmpty, which 003 OhtRailLines calls.
namespace CSScripting
{
    public static class StringExtensions
    {
        /// <summary>True when the text is null or has no characters.</summary>
        public static bool IsEmpty(this string text) => string.IsNullOrEmpty(text);
    }
}
