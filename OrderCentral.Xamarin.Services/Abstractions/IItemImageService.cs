/*
 * Declares saving of item image records, resolving an image's full path, and reading the last
 * image state back through two ref arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.Domain.Models;

namespace OrderCentral.Xamarin.Services.Abstractions
{
    public interface IItemImageService
    {
        string GetFullPath(ItemImage image);

        void GetLastImageData(ref string fromItemId, ref DateTime? lastUpdated);

        Task<RepositoryResult<int>> Save(IList<ItemImage> images);

        void DeleteAll();
    }
}
