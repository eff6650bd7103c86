namespace LANBERO.Shared.DTOs.Plans;

/// <summary>
/// Monthly and yearly prices each carry their own currency, so the two may differ.
/// </summary>
public class PlanDTO
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public decimal MonthlyPrice { get; set; }
    public string MonthlyCurrency { get; set; } = string.Empty;
    public decimal YearlyPrice { get; set; }
    public string YearlyCurrency { get; set; } = string.Empty;
    public bool IsPublic { get; set; }
}
