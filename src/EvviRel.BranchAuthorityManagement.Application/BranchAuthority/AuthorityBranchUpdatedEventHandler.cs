/*
 * Handles the distributed event announcing a change to an authority branch by updating the stored
 * branch's name and active flag under the tenant carried in the event. The tenant switch lasts
 * only for the update call and the success log. Errors are logged as critical and rethrown, so a
 * failed update reaches the event bus as a failure rather than being silently dropped.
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
    /// <summary>
    /// The class is internal, so only this assembly's container registration and the event bus can
    /// reach it.
    /// </summary>
    internal class AuthorityBranchUpdatedEventHandler : IDistributedEventHandler<AuthorityBranchUpdatedEto>, ITransientDependency
    {
        private readonly IBranchAuthorityManager BranchAuthorityManager;
        private readonly ILogger<AuthorityBranchUpdatedEventHandler> Logger;
        private readonly ICurrentTenant CurrentTenant;

        public AuthorityBranchUpdatedEventHandler(IBranchAuthorityManager branchAuthorityManager, ILogger<AuthorityBranchUpdatedEventHandler> logger, ICurrentTenant currentTenant)
        {
            BranchAuthorityManager = branchAuthorityManager;
            Logger = logger;
            CurrentTenant = currentTenant;
        }

        public async Task HandleEventAsync(AuthorityBranchUpdatedEto eventData)
        {
            try
            {
                // The previous tenant comes back when the scope is disposed, including when the
                // update throws.
                using (CurrentTenant.Change(eventData.TenantId))
                {
                    // IsActive is forwarded as received, so the event alone decides whether the
                    // branch ends up active or inactive.
                    await BranchAuthorityManager.UpdateAuthorityBranchAsync(eventData.Id, eventData.Name,eventData.IsActive, eventData.TenantId);

                    Logger.LogInformation("Branch Authority Updated Successfully, Service : {service}, Method : {method}", nameof(AuthorityBranchUpdatedEventHandler), nameof(HandleEventAsync));
                }

            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "This Error {error} was Detected In Service : {service}, Method : {method}", ex.Message, nameof(AuthorityBranchUpdatedEventHandler), nameof(HandleEventAsync));
                // The exception is rethrown after logging instead of being suppressed.
                throw;

            }
        }

    }

}
