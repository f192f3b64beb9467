/*
 * Declares bulk insert, listing of active modules, clearing, and reading the current user roles as
 * one int value.
 */
using System.Collections.Generic;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.Domain.Models;

namespace OrderCentral.Xamarin.Services.Abstractions
{
    public interface IModuleService
    {
        RepositoryResult<int> InsertAll(IEnumerable<Module> modules);

        IList<Module> GetAllActive();

        void DeleteAll();

        int GetUserRoles();
    }
}
