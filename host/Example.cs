/*
 * Runs the module in one process: it builds the service provider from the application module and
 * publishes a branch-created event for a new tenant. It then switches to that tenant, stores a
 * default Manager configuration for a user on that branch, and prints what the service reads back
 * and whether the branch is a default.
 */
#:project ../src/EvviRel.BranchAuthorityManagement.csproj
#:property PublishAot=false
using EvviRel.BranchAuthority.Abstractions;
using EvviRel.BranchAuthorityManagement;
using EvviRel.BranchAuthorityManagement.BranchAuthority;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.MultiTenancy;

using var application = AbpApplicationFactory.Create<BranchAuthorityManagementApplicationModule>(new ServiceCollection().AddLogging(l => l.AddConsole()));
Guid tenantId = Guid.NewGuid(), branchId = Guid.NewGuid(), userId = Guid.NewGuid();
await application.GetRequiredService<IDistributedEventBus>().PublishAsync(new AuthorityBranchCreatedEto(branchId, "Head office", tenantId));

// From here on the current tenant is tenantId. The in-memory repository returns only that tenant's
// entities, and the manager stamps new user records with it.
using var tenant = application.GetRequiredService<ICurrentTenant>().Change(tenantId);
var service = application.GetRequiredService<IBranchAuthorityAppService>();
await service.CreateUserBranchAuthoritiesAsync(new(userId, [new() { AuthorityBranchId = branchId, Roles = ["Manager"], IsDefault = true }]));
foreach (var c in (await service.GetUserBranchAuthoritiesAsync(userId)).UserAuthorityBranchConfigurations)
    Console.WriteLine($"Branch {c.AuthorityBranchId}: roles {string.Join(", ", c.Roles)}, default {c.IsDefault}");
Console.WriteLine($"Is default branch: {await service.IsDefaultBranchAsync(branchId)}");
