/*
 * Handles the distributed event announcing a new authority branch by creating the matching branch
 * record under the tenant carried in the event. The ambient tenant is switched to the event's
 * TenantId only for the create call and the success log, and is restored afterwards. A failure is
 * logged as critical and then rethrown, so the event bus still sees the handler fail.
 */
using System;
using System.Threading.Tasks;
using EvviRel.BranchAuthority.Abstractions;
using EvviRel.BranchAuthorityManagement.BranchAuthority;
using Microsoft.Extensions.Logging;
using RabbitMQ.Client;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.MultiTenancy;

namespace EvviRel.BranchAuthorityManagement.EventHandlers
{
    public class AuthorityBranchCreatedEventHandler : IDistributedEventHandler<AuthorityBranchCreatedEto>, ITransientDependency
    {
        private readonly IBranchAuthorityManager BranchAuthorityManager;
        private readonly ILogger<AuthorityBranchCreatedEventHandler> Logger;
        private readonly ICurrentTenant CurrentTenant;

        public AuthorityBranchCreatedEventHandler (IBranchAuthorityManager branchAuthorityManager, ILogger<AuthorityBranchCreatedEventHandler> logger, ICurrentTenant currentTenant)
        {
            BranchAuthorityManager = branchAuthorityManager;
            Logger = logger;
            CurrentTenant = currentTenant;
        }

        public async Task HandleEventAsync(AuthorityBranchCreatedEto eventData)
        {
            try
            {
                // Disposing the scope at the end of the using block restores the previous tenant,
                // even when the create call throws.
                using (CurrentTenant.Change(eventData.TenantId))
                {
                    // The TenantId is passed explicitly as well as set as the ambient tenant, so
                    // the manager gets it either way.
                    await BranchAuthorityManager.CreateAuthorityBranchAsync(eventData.Id, eventData.Name, eventData.TenantId);

                    Logger.LogInformation("Branch Authority Created Successfully, Service : {service}, Method : {method}", nameof(AuthorityBranchCreatedEventHandler), nameof(HandleEventAsync));
                }

            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "This Error {error} was Detected In Service : {service}, Method : {method}", ex.Message, nameof(AuthorityBranchCreatedEventHandler), nameof(HandleEventAsync));
                // A bare throw keeps the original stack trace and stops the error from being
                // swallowed once it is logged.
                throw;

            }
        }

    }

}
