/*
 * Defines AutoMapper maps from organisation, subscription and invoice entities to their DTOs.
 * Nested values such as the plan name, the current plan fee and the charge amount and currency are
 * flattened into plain fields.
 */
using AutoMapper;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Shared.DTOs;
using LANBERO.Shared.DTOs.Clients;
using LANBERO.Shared.DTOs.Tenants;

namespace LANBERO.Application.Web.Mapping.Clients;
public class ClientProfile : Profile
{
    public ClientProfile()
    {
        // ParentOrganisationAdminId is taken from the first admin, so mapping needs at least one
        // admin in Admins.
        CreateMap<UserOrganisation, ClientDTO>()
            .ForMember(dest => dest.OrganisationName, y => y.MapFrom(src => src.Name))
            .ForMember(dest => dest.ParentOrganisationAdminId, y => y.MapFrom(src => src.Admins.First().Id));

        CreateMap<Subscription, SubscriptionDTO>()
            .ForMember(d => d.SubscriptionFees, y => y.MapFrom(s => s.CurrentPlanHistory.Money.Amount))
            .ForMember(d => d.PlanName, y => y.MapFrom(s => s.Plan.Name))
            .ForMember(d => d.PlanDescription, y => y.MapFrom(s => s.Plan.Description));

        CreateMap<Invoice, InvoiceResponse>()
            .ForMember(d => d.Amount, y => y.MapFrom(s => s.Charge.Amount))
            .ForMember(d => d.Currency, y => y.MapFrom(s => s.Charge.Currency));

    }
}
