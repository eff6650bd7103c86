/*
 * Configures an AutoMapper map from UserOrganisation to TenantDTO. Currency, fees and billing
 * cycle come from the subscription's plan, falling back to an empty currency, zero and Monthly
 * when Subscription is null. The admin is taken from the first entry in Admins. A second helper
 * builds a UserDTO by hand from that same first admin.
 */
using System.Linq;
using AutoMapper;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared;
using LANBERO.Shared.DTOs;
using LANBERO.Shared.DTOs.Tenants;
using LANBERO.Shared.DTOs.Users;
using LANBERO.Shared.Enums;
using Utilities;

namespace LANBERO.Application.Web.Mapping.Tenants;

public class TenantsProfile :  Profile
{
    public TenantsProfile()
    {
        CreateMap<UserOrganisation, TenantDTO>()
            .ForMember(dest => dest.Currency, opt => opt.MapFrom(src => src.Subscription != null ? src.Subscription.Plan.MonthlyPrice.Currency:string.Empty))
            .ForMember(dest => dest.SubscriptionFees, opt => opt.MapFrom(src => src.Subscription != null ?src.Subscription.Plan.MonthlyPrice.Amount:0))
            .ForMember(dest => dest.BillingCycle, opt => opt.MapFrom(src => src.Subscription != null ?src.Subscription.BillingCycle: BillingCycle.Monthly))
            .ForMember(dest => dest.PlanName, opt => opt.MapFrom(src => src.Subscription.Plan.Name))
            .ForMember(dest => dest.Admin, opt => opt.MapFrom(src =>GetAdminUser(src)))
            .ForMember(dest => dest.ExternalId, opt => opt.MapFrom(src =>src.ExternalUserId))
            .ForMember(dest => dest.CreatedOn, opt => opt.MapFrom(src =>src.CreatedOn));
    }

    /// <summary>
    /// Returns the User entity, so AutoMapper maps it to the Admin member through its own map.
    /// </summary>
    private static User? GetAdminUser(UserOrganisation organisation)
    {
        // Both checks are needed: the null check covers a missing list, and the Count check keeps
        // First from throwing on an empty one.
        if (organisation.Admins != null && organisation.Admins.Count > 0)
        {
            // With two admins, only the first in list order is used.
            return organisation.Admins.First().Admin;

        }
        return null;
    }

    /// <summary>
    /// Builds the DTO by hand and reads UserAccount without a null check.
    /// </summary>
    private UserDTO? GetAdmin(UserOrganisation organisation)
    {
        if (organisation.Admins != null && organisation.Admins.Count > 0)
        {
            var admin = organisation.Admins.First();
            
            // EmailVerified takes its value from the account's AccountActivated flag.
            var user = new UserDTO()
            {
                Email = admin.Admin.EmailAddress.Address,
                FirstName = admin.Admin.FirstName,
                LastName = admin.Admin.LastName,
                AccountLocked = admin.Admin.UserAccount.AccountLocked,
                EmailVerified = admin.Admin.UserAccount.AccountActivated
            };

            return user;
        }
        return null;
    }
}
