using LANBERO.Domain.Common;

namespace LANBERO.Domain.Web.Entities.UserAggregate;

/// <summary>
/// An uploaded file of users to import into an organisation.
/// </summary>
public class UserImportFile : DomainEntity
{
    private UserImportFile()
    {
    }

    public string FileLocation { get; private set; } = string.Empty;

    public UserOrganisation Organisation { get; private set; }

    public static UserImportFile Create(string fileLocation) => new() { FileLocation = fileLocation };

    public void SetOrganisation(UserOrganisation organisation) => Organisation = organisation;
}
