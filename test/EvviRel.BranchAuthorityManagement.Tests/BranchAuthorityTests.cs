/*
 * xUnit tests that build the module in-process and drive it through branch events and the
 * application service. The test class registers itself as the BranchAuthorityEto handler, so
 * published user-authority events are captured. xUnit makes a new instance per test, so each test
 * gets a fresh provider and empty in-memory repositories. Helpers render results as strings so
 * that one assertion checks names, flags, roles and order together.
 */
using AutoMapper;
using EvviRel.BranchAuthority.Abstractions;
using EvviRel.BranchAuthorityManagement.BranchAuthority;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Testing;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.MultiTenancy;
using Xunit;

namespace EvviRel.BranchAuthorityManagement.Tests;

public class BranchAuthorityTests : IDistributedEventHandler<BranchAuthorityEto>
{
    readonly List<BranchAuthorityEto> published = [];
    readonly ServiceProvider application;
    readonly Guid userId = Guid.NewGuid(), north = Guid.NewGuid(), south = Guid.NewGuid();

    public BranchAuthorityTests() => application = AbpApplicationFactory.Create<BranchAuthorityManagementApplicationModule>(
        new ServiceCollection().AddFakeLogging().AddSingleton<IDistributedEventHandler<BranchAuthorityEto>>(this));

    /// <summary>
    /// Explicit implementation: the singleton registered in the constructor is this instance, so
    /// every published BranchAuthorityEto lands in published.
    /// </summary>
    Task IDistributedEventHandler<BranchAuthorityEto>.HandleEventAsync(BranchAuthorityEto eventData) { published.Add(eventData); return Task.CompletedTask; }
    T Get<T>() => application.GetRequiredService<T>();
    IBranchAuthorityAppService Service => Get<IBranchAuthorityAppService>();
    Task Create(Guid id, Guid? tenantId = null) => Get<IDistributedEventBus>().PublishAsync(new AuthorityBranchCreatedEto(id, "New", tenantId));
    Task Close(Guid id) => Get<IDistributedEventBus>().PublishAsync(new AuthorityBranchUpdatedEto(id, "Closed", false, null));
    /// <summary>
    /// Runs with whatever tenant is current, and the repository filters by it, so branches of other
    /// tenants are left out.
    /// </summary>
    async Task<string> Branches() => string.Join(";", (await Get<IRepository<AuthorityBranch>>().GetListAsync(b => true)).Select(b => $"{b.Name},{b.IsActive}"));

    async Task<string> Store(params (Guid Branch, string Role, bool IsDefault, bool All)[] items)
    {
        await Service.CreateUserBranchAuthoritiesAsync(new(userId, [.. items.Select(i =>
            new UserAuthorityBranchConfigurationDto { AuthorityBranchId = i.Branch, Roles = [i.Role], IsDefault = i.IsDefault, ApplyToAllBranches = i.All })]));
        // Roles.Single holds because Store always sends exactly one role per item, and "all
        // branches" copies share that list.
        return string.Join(";", (await Service.GetUserBranchAuthoritiesAsync(userId)).UserAuthorityBranchConfigurations.Select(c => $"{c.AuthorityBranchId},{c.Roles.Single()},{c.IsDefault}"));
    }

    [Fact]
    public void ModuleStarts() => Assert.All<object>([Get<IMapper>(), Service], Assert.NotNull);

    [Fact]
    public async Task BranchCreatedEventStoresAnActiveBranchInItsTenant()
    {
        await Create(north);
        await Create(south, Guid.NewGuid());
        // South belongs to another tenant and no tenant is current, so only north is listed.
        Assert.Equal("New,True", await Branches());
    }

    [Fact]
    public async Task BranchUpdatedEventChangesTheBranchAndLogsAnUnknownOne()
    {
        await Create(north);
        await Close(north);
        Assert.Equal("Closed,False", await Branches());
        // Closing a branch that was never created is expected to throw InvalidOperationException,
        // which matches Single finding no match, and to leave a Critical log record.
        await Assert.ThrowsAsync<InvalidOperationException>(() => Close(south));
        Assert.Equal(LogLevel.Critical, application.GetFakeLogCollector().LatestRecord.Level);
    }

    [Fact]
    public async Task StoresReturnsPublishesAndTellsDefaultBranches()
    {
        Guid? tenantId = Guid.NewGuid();
        // Switching first makes the stored user record carry tenantId, which the published event
        // is checked against below.
        using var tenant = Get<ICurrentTenant>().Change(tenantId);
        Assert.Null(await Service.GetUserBranchAuthoritiesAsync(userId));
        Assert.Equal($"{north},Manager,True;{south},Clerk,False", await Store((north, "Manager", true, false), (south, "Clerk", false, false)));
        // Only north was sent with IsDefault, so only north counts as a default branch.
        Assert.Equal((true, false), (await Service.IsDefaultBranchAsync(north), await Service.IsDefaultBranchAsync(south)));
        var eto = Assert.Single(published);
        // Exactly one event is expected, listing the branch IDs in the order they were stored.
        Assert.Equal($"{userId},{tenantId},{north},{south}", $"{eto.UserId},{eto.TenantId},{string.Join(",", eto.BranchIds)}");
    }

    [Fact]
    public async Task CreateReplacesAndAppliesToAllActiveBranchesFirstItemFirst()
    {
        var closed = Guid.NewGuid();
        foreach (var id in new[] { north, south, closed }) await Create(id);
        await Close(closed);
        await Store((closed, "Clerk", false, false));
        // Closed is inactive, so the active list is [north, south], and the earlier record for
        // closed is dropped entirely. The first item expands to north (Manager, not default, since
        // north is not south) and south (Manager, default). The second item's north/Clerk comes
        // later and is discarded by DistinctBy.
        Assert.Equal($"{north},Manager,False;{south},Manager,True", await Store((south, "Manager", true, true), (north, "Clerk", false, false)));
    }
}
