/*
 * Empty ABP module class for the domain assembly; it configures nothing.
 */
using Volo.Abp.Modularity;

namespace EvviRel.BranchAuthorityManagement;

public class BranchAuthorityManagementDomainModule : AbpModule { }
