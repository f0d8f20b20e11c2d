/*
 * Hooks the application layer into the module system. The DependsOn list makes the domain,
 * contracts, DDD application, RabbitMQ event bus and AutoMapper modules load before this one.
 * ConfigureServices registers an AutoMapper-backed object mapper for this module.
 */
using EvviRel.BranchAuthorityManagement;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application;
using Volo.Abp.Authorization;
using Volo.Abp.AutoMapper;
using Volo.Abp.EventBus.Abstractions;
using Volo.Abp.EventBus.RabbitMq;
using Volo.Abp.Modularity;
using Volo.Abp.VirtualFileSystem;

namespace EvviRel.BranchAuthorityManagement;

[DependsOn(
    typeof(BranchAuthorityManagementDomainModule),
    typeof(BranchAuthorityManagementApplicationContractsModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpEventBusRabbitMqModule),
    typeof(AbpAutoMapperModule)
    )]
public class BranchAuthorityManagementApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAutoMapperObjectMapper<BranchAuthorityManagementApplicationModule>();

        Configure<AbpAutoMapperOptions>(options =>
        {
            // With validate set to true, AutoMapper checks the profiles in this module's assembly,
            // so an incomplete map is reported at configuration time rather than on first use.
            options.AddMaps<BranchAuthorityManagementApplicationModule>(validate: true);
        });
    }
}
