/*
 * Wraps the module repository in operations that log failures, and builds a user-role bit mask
 * from the modules marked active. Failures in the repository-backed methods come back as an error
 * result, an empty list or nothing at all, and the exception does not reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Services.Abstractions;

namespace OrderCentral.Xamarin.Services.Implementations
{
    public class ModuleService : IModuleService
    {
        readonly ILogger logger = LogManager.ForContext<ModuleService>();
        private readonly IRepository<Module, string> moduleRepository;

        public ModuleService(IRepository<Module, string> moduleRepository)
        {
            this.moduleRepository = moduleRepository;
        }

        public RepositoryResult<int> InsertAll(IEnumerable<Module> modules)
        {
            try
            {
                // The repository's return value is wrapped as an Inserted result; an exception
                // becomes an error result carrying its message.
                return new RepositoryResult<int>(moduleRepository.InsertAll(modules),
                    UpsertAction.Inserted);
            }
            catch (Exception e)
            {
                logger.LogError("Error inserting modules", e);
                return new RepositoryResult<int>(e.Message);
            }
        }

        public IList<Module> GetAllActive()
        {
            try
            {
                // If this query fails, the result is an empty list, which GetUserRoles turns into
                // a mask of 0.
                return moduleRepository.All().Where(m => m.Active).ToList();
            }
            catch (Exception e)
            {
                logger.LogError("Error retrieving active modules", e);
                return new List<Module>();
            }
        }

        public void DeleteAll()
        {
            try
            {
                // Failures are only logged, so callers cannot tell whether the delete happened.
                moduleRepository.DeleteAll();
            }
            catch (Exception e)
            {
                logger.LogError("Error deleting all modules", e);
            }
        }

        /// <summary>
        /// Converts active modules to user roles.
        /// </summary>
        /// <returns>Returns an integer representing the user roles for active modules.</returns>
        public int GetUserRoles()
        {
            // Each recognised active module ORs its flag into the mask. For example, active
            // modules order and Messages give UserRoles.Order | UserRoles.Messages, and no active
            // modules give 0.
            var modules = GetAllActive();
            var userRoles = 0;
            foreach (var module in modules)
                switch (module.Id)
                {
                    // Ids are matched exactly and case-sensitively, so an unknown or differently
                    // cased id adds no role.
                    case ModuleType.Order:
                        userRoles |= UserRoles.Order;
                        break;
                    case ModuleType.Labels:
                        userRoles |= UserRoles.Label;
                        break;
                    case ModuleType.Inventory:
                        userRoles |= UserRoles.Inventory;
                        break;
                    case ModuleType.Deliveries:
                        userRoles |= UserRoles.Deliveries;
                        break;
                    case ModuleType.Messages:
                        userRoles |= UserRoles.Messages;
                        break;
                }

            return userRoles;
        }
    }
}
