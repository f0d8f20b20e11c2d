/*
 * Domain entities for branches and users' branch authorities, and the service that keeps them
 * through two repositories. Branches are inserted active and later renamed or deactivated by ID.
 * Each user has one record whose configuration list is replaced whole on every create call, with
 * "all branches" entries expanded against the active branches visible in the current tenant.
 */
using EvviRel.BranchAuthority.Abstractions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace EvviRel.BranchAuthorityManagement.BranchAuthority;

public class AuthorityBranch : IMultiTenant { public Guid Id { get; set; } public string Name { get; set; } public bool IsActive { get; set; } public Guid? TenantId { get; set; } }

public class UserBranchAuthorities : IMultiTenant { public Guid UserId { get; set; } public Guid? TenantId { get; set; } public List<UserAuthorityBranchConfiguration> UserAuthorityBranchConfigurations { get; set; } }

public class UserAuthorityBranchConfiguration { public Guid AuthorityBranchId { get; set; } public List<string> Roles { get; set; } public bool IsDefault { get; set; } }

public class UserAuthorityBranchConfigurationArgs : UserAuthorityBranchConfiguration { public bool ApplyToAllBranches { get; set; } }

public class BranchAuthorityManager(IRepository<AuthorityBranch> branches, IRepository<UserBranchAuthorities> authorities, ICurrentTenant currentTenant)
    : IBranchAuthorityManager, ITransientDependency
{
    public Task CreateAuthorityBranchAsync(Guid id, string name, Guid? tenantId) =>
        branches.InsertAsync(new AuthorityBranch { Id = id, Name = name, IsActive = true, TenantId = tenantId });

    public async Task UpdateAuthorityBranchAsync(Guid id, string name, bool isActive, Guid? tenantId)
    {
        // Single throws InvalidOperationException when no branch, or more than one, with this ID
        // is visible. The edit is made on the returned object with no update call, so it relies on
        // the repository handing back its stored instance.
        var branch = (await branches.GetListAsync(b => b.Id == id)).Single();
        branch.Name = name;
        branch.IsActive = isActive;
    }

    public async Task<UserBranchAuthorities> GetUserBranchAuthoritiesAsync(Guid userId) =>
        (await authorities.GetListAsync(a => a.UserId == userId)).SingleOrDefault();

    public async Task CreateUserBranchAuthoritiesAsync(Guid userId, List<UserAuthorityBranchConfigurationArgs> configurations)
    {
        var active = (await branches.GetListAsync(b => b.IsActive)).Select(b => b.Id).ToList();
        // Each configuration gives one entry, or one per active branch when ApplyToAllBranches is
        // set. IsDefault survives only on the entry for the configuration's own branch, and all
        // entries from one configuration share its Roles list.
        var items = configurations.SelectMany(c => (c.ApplyToAllBranches ? active : [c.AuthorityBranchId]).Select(id =>
            new UserAuthorityBranchConfiguration { AuthorityBranchId = id, Roles = c.Roles, IsDefault = c.IsDefault && id == c.AuthorityBranchId }));
        var authority = await GetUserBranchAuthoritiesAsync(userId)
            ?? await authorities.InsertAsync(new UserBranchAuthorities { UserId = userId, TenantId = currentTenant.Id });
        // The sequence is enumerated only here. DistinctBy keeps the first entry per branch, so
        // earlier configurations win over later ones for the same branch.
        authority.UserAuthorityBranchConfigurations = items.DistinctBy(i => i.AuthorityBranchId).ToList();
    }

    public async Task<bool> IsDefaultBranchAsync(Guid branchId) =>
        (await authorities.GetListAsync(a => a.UserAuthorityBranchConfigurations.Any(c => c.IsDefault && c.AuthorityBranchId == branchId))).Count > 0;
}
