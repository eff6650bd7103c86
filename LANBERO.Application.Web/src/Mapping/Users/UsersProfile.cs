/*
 * Defines how AutoMapper turns a User entity into a UserDTO. It flattens role names, the email
 * address string and two account flags onto the DTO, and leaves other members to AutoMapper's name
 * matching.
 */
using AutoMapper;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.DTOs.Users;

namespace LANBERO.Application.Web.Mapping.Users
{
    public class UsersProfile : Profile
    {
        public UsersProfile()
        {
            CreateMap<User, UserDTO>()
                .ForMember(dest => dest.Roles, opt =>
                    opt.MapFrom(src => src.UserRoles.Select(x => x.Role.Name)))
                .ForMember(dest => dest.Email, opt =>
                    opt.MapFrom(src => src.EmailAddress.Address))
                .ForMember(dest => dest.EmailVerified, opt =>
                    opt.MapFrom(src => src.UserAccount != null ? src.UserAccount.AccountActivated : false))
                .ForMember(dest => dest.AccountLocked, opt =>
                    opt.MapFrom(src => src.UserAccount != null ? src.UserAccount.AccountLocked : false));
        }
    }
}
