/*
 * Empty AutoMapper profile. This module's mapping is done by the extension methods in
 * BranchAuthorityMapper.
 */
using EvviRel.BranchAuthorityManagement;
using EvviRel.BranchAuthorityManagement.BranchAuthority;
using AutoMapper;

namespace EvviRel.BranchAuthorityManagement;

public class BranchAuthorityManagementApplicationAutoMapperProfile : Profile
{
    public BranchAuthorityManagementApplicationAutoMapperProfile()
    {

    }
}
