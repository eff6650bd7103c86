/*
 * Registers two AutoMapper maps from Plan. PlanDTO splits the monthly and yearly prices into
 * separate amount and currency fields, while PricingDTO takes its currency from the monthly price
 * only and builds its feature list through GetFeatures.
 */
using AutoMapper;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.DTOs;
using LANBERO.Shared.DTOs.Plans;
using LANBERO.Shared.Enums;

namespace LANBERO.Application.Web.Mapping.Plans;
public class PlanProfile : Profile
{
    public PlanProfile()
    {
        CreateMap<Plan, PlanDTO>()
            .ForMember(dest => dest.MonthlyPrice, y => y.MapFrom(src => src.MonthlyPrice.Amount))
            .ForMember(dest => dest.YearlyPrice, y => y.MapFrom(src => src.YearlyPrice.Amount))
            .ForMember(dest => dest.MonthlyCurrency, y => y.MapFrom(src => src.MonthlyPrice.Currency))
            .ForMember(dest => dest.YearlyCurrency, y => y.MapFrom(src => src.YearlyPrice.Currency));
        CreateMap<PlanFeature, PlanFeatureDTO>()
            .ForMember(d => d.Feature, y => y.MapFrom(s => s.FeatureType));

        CreateMap<Plan, PricingDTO>()
            .ForMember(d => d.Title, y => y.MapFrom(s => s.Name))
            .ForMember(d => d.Currency, y => y.MapFrom(s => s.MonthlyPrice.Currency))
            .ForMember(d => d.MonthlyPrice, y => y.MapFrom(s => s.MonthlyPrice.Amount))
            .ForMember(d => d.YearlyPrice, y => y.MapFrom(s => s.YearlyPrice.Amount))
            .ForMember(d => d.Id, y => y.MapFrom(s => s.Id))
            .ForMember(d => d.Features, y => y.MapFrom(s => GetFeatures(s)));
    }

    /// <summary>
    /// Projects each feature from the plan's own GetFeatures into a PricingFeatureResponse via
    /// GetDisplay, passing that feature's Id. Select defers the work until the sequence is
    /// enumerated.
    /// </summary>
    public static IEnumerable<PricingFeatureResponse> GetFeatures(Plan plan)
    {
        return plan.GetFeatures().Select(x => x.GetDisplay(x.Id));
    }
}
