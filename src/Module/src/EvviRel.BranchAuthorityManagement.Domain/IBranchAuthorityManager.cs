/*
 * Domain contract for keeping branches and each user's per-branch roles; BranchAuthorityManager
 * implements it and, as a transient dependency, is registered under it.
 */
using EvviRel.BranchAuthorityManagement.BranchAuthority;

namespace EvviRel.BranchAuthority.Abstractions;

public interface IBranchAuthorityManager
{
    Task CreateAuthorityBranchAsync(Guid id, string name, Guid? tenantId);
    Task UpdateAuthorityBranchAsync(Guid id, string name, bool isActive, Guid? tenantId);
    Task<UserBranchAuthorities> GetUserBranchAuthoritiesAsync(Guid userId);
    Task CreateUserBranchAuthoritiesAsync(Guid userId, List<UserAuthorityBranchConfigurationArgs> configurations);
    Task<bool> IsDefaultBranchAsync(Guid branchId);
}
