/*
 * Event payloads: branch creation and update carry the branch's tenant, and BranchAuthorityEto
 * carries a user's branch IDs.
 */
namespace EvviRel.BranchAuthority.Abstractions;

public record AuthorityBranchCreatedEto(Guid Id, string Name, Guid? TenantId);

public record AuthorityBranchUpdatedEto(Guid Id, string Name, bool IsActive, Guid? TenantId);

public record BranchAuthorityEto { public Guid UserId { get; set; } public List<Guid> BranchIds { get; set; } public Guid? TenantId { get; set; } }
