/*
 * String extension methods the app's code shares.
 */
namespace OrderCentral.Xamarin.Common.Extensions
{
    /// <summary>
    /// Both methods search with ordinal comparison and return the source unchanged when find is
    /// absent. For example, "a-b-a".ReplaceFirstOccurrence("a", "x") gives "x-b-a".
    /// </summary>
    public static class StringExtensions
    {
        public static string ReplaceFirstOccurrence(this string source, string find, string replace)
        {
            var index = source.IndexOf(find, System.StringComparison.Ordinal);
            return index < 0 ? source : source.Remove(index, find.Length).Insert(index, replace);
        }

        /// <summary>
        /// Searches from the end instead, so "a-b-a".ReplaceLastOccurance("a", "x") gives "a-b-x".
        /// </summary>
        public static string ReplaceLastOccurance(this string source, string find, string replace)
        {
            var index = source.LastIndexOf(find, System.StringComparison.Ordinal);
            return index < 0 ? source : source.Remove(index, find.Length).Insert(index, replace);
        }
    }
}
