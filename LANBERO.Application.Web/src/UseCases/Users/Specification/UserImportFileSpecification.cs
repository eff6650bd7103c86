/*
 * Selects one user import file by id, loading its organisation and that organisation's admins with
 * each admin entity.
 */
using System.Linq.Expressions;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Application.Web.UseCases.Users.Specification;

public class UserImportFileSpecification : BaseSpecification<UserImportFile>
{
    public UserImportFileSpecification(Guid id) : base(x => x.Id == id) 
    {
        AddInclude("Organisation");
        AddInclude("Organisation.Admins.Admin");
    }
}
