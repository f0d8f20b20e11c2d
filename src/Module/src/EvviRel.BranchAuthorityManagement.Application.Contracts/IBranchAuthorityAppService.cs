/*
 * Application-layer contract and DTOs for reading and replacing a user's per-branch role
 * configurations, and for asking whether a branch is anyone's default.
 */
namespace EvviRel.BranchAuthorityManagement.BranchAuthority;

public interface IBranchAuthorityAppService
{
    Task<UserBranchAuthoritiesDto> GetUserBranchAuthoritiesAsync(Guid userId);
    Task CreateUserBranchAuthoritiesAsync(CreateUserAuthorityBranchConfigurationDto input);
    Task<bool> IsDefaultBranchAsync(Guid branchId);
}

public record UserBranchAuthoritiesDto(Guid UserId, List<UserAuthorityBranchConfigurationDto> UserAuthorityBranchConfigurations);

/// <summary>
/// ApplyToAllBranches is input only; the domain's stored configuration type has no such flag.
/// </summary>
public class UserAuthorityBranchConfigurationDto { public Guid AuthorityBranchId { get; set; } public List<string> Roles { get; set; } public bool IsDefault { get; set; } public bool ApplyToAllBranches { get; set; } }

public record CreateUserAuthorityBranchConfigurationDto(Guid UserId, List<UserAuthorityBranchConfigurationDto> UserAuthorityBranchConfigurations);
