/*
 * Extension methods the app's code shares.
 */
using System.Collections.Generic;
using System.Linq;

namespace OrderCentral.Xamarin.Common.Extensions
{
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
    }
}
