/*
 * Base class for this module's application services. It points localization at the module's
 * resource and object mapping at the application module's mapper configuration.
 */
using EvviRel.BranchAuthorityManagement.Localization;
using Volo.Abp.Application.Services;

namespace EvviRel.BranchAuthorityManagement;

public abstract class BranchAuthorityManagementAppService : ApplicationService
{
    protected BranchAuthorityManagementAppService()
    {
        LocalizationResource = typeof(BranchAuthorityManagementResource);
        ObjectMapperContext = typeof(BranchAuthorityManagementApplicationModule);
    }

}
