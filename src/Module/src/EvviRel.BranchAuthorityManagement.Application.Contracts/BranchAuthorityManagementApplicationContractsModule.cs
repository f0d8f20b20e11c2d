using Volo.Abp.Modularity;

namespace EvviRel.BranchAuthorityManagement { public class BranchAuthorityManagementApplicationContractsModule : AbpModule { } }

namespace EvviRel.BranchAuthorityManagement.Localization { public class BranchAuthorityManagementResource { } }

namespace EvviRel.BranchAuthorityManagement.Permissions { public static class BranchAuthorityManagementPermissions { } }
