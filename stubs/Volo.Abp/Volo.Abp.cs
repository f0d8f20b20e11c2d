// Stands in for the ABP Framework (Volo.Abp): only what this module calls.
using System.Reflection;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.DependencyInjection { public interface ITransientDependency { } }

namespace Volo.Abp.Modularity
{
    public class DependsOnAttribute(params Type[] dependedTypes) : Attribute { public Type[] DependedTypes => dependedTypes; }

    public record ServiceConfigurationContext(IServiceCollection Services);

    public abstract class AbpModule
    {
        internal ServiceConfigurationContext Context;
        public virtual void ConfigureServices(ServiceConfigurationContext context) { }
        protected void Configure<TOptions>(Action<TOptions> configureOptions) where TOptions : class => Context.Services.Configure(configureOptions);
    }
}

namespace Volo.Abp
{
    public static class AbpApplicationFactory
    {
        /// <summary>
        /// Unlike ABP, whose Create returns an application object that must be initialized, this
        /// builds and returns the service provider itself. It also registers each non-abstract
        /// ITransientDependency class under every interface it implements and under itself, where
        /// ABP by default exposes only interfaces whose names match the class.
        /// </summary>
        public static ServiceProvider Create<TStartupModule>(IServiceCollection services) where TStartupModule : AbpModule
        {
            var modules = new List<Type>();
            void Visit(Type module)
            {
                if (modules.Contains(module)) return;
                foreach (var dependency in module.GetCustomAttributes<DependsOnAttribute>().SelectMany(d => d.DependedTypes)) Visit(dependency);
                modules.Add(module);
            }
            Visit(typeof(TStartupModule));
            foreach (var type in modules.Select(m => m.Assembly).Distinct().SelectMany(a => a.GetTypes())
                .Where(t => !t.IsAbstract && typeof(ITransientDependency).IsAssignableFrom(t)))
                foreach (var service in type.GetInterfaces().Append(type)) services.AddTransient(service, type);
            services.AddLogging();
            var context = new ServiceConfigurationContext(services);
            foreach (var module in modules.Select(m => (AbpModule)Activator.CreateInstance(m))) module.ConfigureServices(module.Context = context);
            return services.BuildServiceProvider();
        }
    }
}

namespace Volo.Abp.Application
{
    public class AbpDddApplicationModule : AbpModule
    {
        /// <summary>
        /// ABP's application module registers no repository; here every IRepository&lt;T&gt; is one
        /// shared in-memory MemoryRepository per entity type for the provider's lifetime.
        /// </summary>
        public override void ConfigureServices(ServiceConfigurationContext context) => context.Services.AddSingleton(typeof(IRepository<>), typeof(MemoryRepository<>));
    }
}

namespace Volo.Abp.Authorization { public class AbpAuthorizationModule : AbpModule { } }
namespace Volo.Abp.EventBus.Abstractions { public class AbpEventBusAbstractionsModule : AbpModule { } }
namespace Volo.Abp.EventBus.RabbitMq { public class AbpEventBusRabbitMqModule : AbpModule { } }
namespace Volo.Abp.VirtualFileSystem { public class AbpVirtualFileSystemModule : AbpModule { } }

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant { Guid? TenantId { get; } }

    public interface ICurrentTenant { Guid? Id { get; } IDisposable Change(Guid? id); }

    public class CurrentTenant : ICurrentTenant, ITransientDependency
    {
        static readonly AsyncLocal<Guid?> current = new();
        public Guid? Id => current.Value;

        public IDisposable Change(Guid? id) { var restore = new Restore(Id); current.Value = id; return restore; }

        sealed class Restore(Guid? previous) : IDisposable { public void Dispose() => current.Value = previous; }
    }
}

namespace Volo.Abp.Application.Services
{
    public abstract class ApplicationService : ITransientDependency
    {
        protected Type LocalizationResource { get; set; }
        protected Type ObjectMapperContext { get; set; }
        protected ICurrentTenant CurrentTenant { get; } = new CurrentTenant();
    }
}

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity>
    {
        Task<List<TEntity>> GetListAsync(Func<TEntity, bool> predicate);
        Task<TEntity> InsertAsync(TEntity entity);
    }

    public class MemoryRepository<TEntity>(ICurrentTenant currentTenant) : IRepository<TEntity>
    {
        readonly List<TEntity> entities = [];

        public Task<List<TEntity>> GetListAsync(Func<TEntity, bool> predicate)
        {
            lock (entities) return Task.FromResult(entities.Where(e => e is not IMultiTenant m || m.TenantId == currentTenant.Id).Where(predicate).ToList());
        }

        public Task<TEntity> InsertAsync(TEntity entity) { lock (entities) entities.Add(entity); return Task.FromResult(entity); }
    }
}

namespace Volo.Abp.EventBus.Distributed
{
    public interface IDistributedEventHandler<in TEvent> { Task HandleEventAsync(TEvent eventData); }

    public interface IDistributedEventBus { Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class; }

    public class LocalDistributedEventBus(IServiceProvider serviceProvider) : IDistributedEventBus, ITransientDependency
    {
        public async Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class
        {
            foreach (var handler in serviceProvider.GetServices<IDistributedEventHandler<TEvent>>()) await handler.HandleEventAsync(eventData);
        }
    }
}

namespace Volo.Abp.AutoMapper
{
    public class AbpAutoMapperModule : AbpModule { }

    public class AbpAutoMapperOptions
    {
        internal readonly MapperConfigurationExpression Configuration = new();
        internal bool Validate;
        public void AddMaps<TModule>(bool validate = false) { Configuration.AddMaps(typeof(TModule).Assembly); Validate |= validate; }
    }

    public static class AbpAutoMapperServiceCollectionExtensions
    {
        /// <summary>
        /// TContext is ignored: this registers a plain AutoMapper IMapper singleton, where ABP
        /// registers IObjectMapper&lt;TContext&gt;.
        /// </summary>
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services) => services.AddSingleton(provider =>
        {
            var options = provider.GetRequiredService<IOptions<AbpAutoMapperOptions>>().Value;
            var configuration = new MapperConfiguration(options.Configuration);
            if (options.Validate) configuration.AssertConfigurationIsValid();
            return configuration.CreateMapper(provider.GetService);
        });
    }
}
