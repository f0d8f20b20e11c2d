/*
 * Converts by hand between the domain objects, the DTOs and the manager's argument objects.
 * Reading goes from UserBranchAuthorities to UserBranchAuthoritiesDto, one DTO per configuration.
 * Writing goes from DTO lists to argument lists. Each list conversion keeps the count and the
 * order of its source. A null source or null configuration list makes these methods throw, which
 * is why the app service checks for null before calling ToUserBranchAuthoritiesDto.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.BranchAuthorityManagement;

namespace EvviRel.BranchAuthorityManagement.BranchAuthority;

public static class BranchAuthorityMapper
{
    public static UserBranchAuthoritiesDto ToUserBranchAuthoritiesDto(this UserBranchAuthorities source)
    {
        return new UserBranchAuthoritiesDto(source.UserId,
         source.UserAuthorityBranchConfigurations
         .Select(x => x.ToUserAuthorityBranchConfigurationDto()).ToList());
    }

    public static UserAuthorityBranchConfigurationDto ToUserAuthorityBranchConfigurationDto(this UserAuthorityBranchConfiguration source)
    {
        return new UserAuthorityBranchConfigurationDto()
        {
            AuthorityBranchId = source.AuthorityBranchId,
            Roles = source.Roles,
            IsDefault = source.IsDefault,
            ApplyToAllBranches = false,
        };
    }

    public static List<UserAuthorityBranchConfigurationArgs> ToUserAuthorityBranchConfigurationArgsList(this List<UserAuthorityBranchConfigurationDto> source)
    {
        return source.Select(b => b.ToUserAuthorityBranchConfigurationArgs()).ToList();
    }

    public static UserAuthorityBranchConfigurationArgs ToUserAuthorityBranchConfigurationArgs(this UserAuthorityBranchConfigurationDto source)
    {
        return new UserAuthorityBranchConfigurationArgs()
        {
            AuthorityBranchId = source.AuthorityBranchId,
            Roles = source.Roles,
            IsDefault = source.IsDefault,
            ApplyToAllBranches = source.ApplyToAllBranches
        };
    }
}
