/*
 * Exposes user branch authority operations over the branch authority manager: reading a user's
 * configuration, storing a new one, and asking whether a branch is the default. Storing runs first
 * and publishing second. If the manager throws, no event goes out. Otherwise a BranchAuthorityEto
 * carries the user, the branch ids and the current tenant to other services through the
 * distributed event bus.
 */
using EvviRel.BranchAuthorityManagement.Permissions;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Linq;
using System.Threading.Tasks;
using EvviRel.BranchAuthority.Abstractions;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.EventBus.RabbitMq;

namespace EvviRel.BranchAuthorityManagement.BranchAuthority;

public class BranchAuthorityAppService : BranchAuthorityManagementAppService, IBranchAuthorityAppService
{
    private readonly IDistributedEventBus DistributedEventBus;
    protected readonly IBranchAuthorityManager BranchAuthorityManager;

    public BranchAuthorityAppService(IBranchAuthorityManager branchAuthorityManager, IDistributedEventBus distributedEventBus)
    {
        BranchAuthorityManager = branchAuthorityManager;
        DistributedEventBus = distributedEventBus;
    }

    [Authorize("BranchAuthorityManagement.EditUserBranchAuthority")]
    public async Task<UserBranchAuthoritiesDto> GetUserBranchAuthoritiesAsync(Guid userId)
    {
        var result = await BranchAuthorityManager.GetUserBranchAuthoritiesAsync(userId);

        // When the manager returns null, the caller gets null instead of an exception from the
        // mapper.
        return result?.ToUserBranchAuthoritiesDto();
    }

    [Authorize("BranchAuthorityManagement.EditUserBranchAuthority")]
    public async Task CreateUserBranchAuthoritiesAsync(CreateUserAuthorityBranchConfigurationDto input)
    {
        // If the configuration list is null, the mapping call throws before anything is stored.
        await BranchAuthorityManager.CreateUserBranchAuthoritiesAsync(input.UserId, input.UserAuthorityBranchConfigurations.ToUserAuthorityBranchConfigurationArgsList());

        var branchAuthorityEto = new BranchAuthorityEto()
        {
            UserId = input.UserId,
            BranchIds = input.UserAuthorityBranchConfigurations.Select(x => x.AuthorityBranchId).ToList(),
            TenantId = CurrentTenant.Id
        };
      
        await DistributedEventBus.PublishAsync(branchAuthorityEto);
        
    }

    /// <summary>
    /// This method carries no Authorize attribute of its own, unlike the two methods above it.
    /// </summary>
    public async Task<bool> IsDefaultBranchAsync(Guid branchId)
    {
        return await BranchAuthorityManager.IsDefaultBranchAsync(branchId);
    }



}
