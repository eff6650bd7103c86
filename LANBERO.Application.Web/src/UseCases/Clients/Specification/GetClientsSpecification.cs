/*
 * Builds the UserOrganisation query used for client lookups: no filter, children of one parent
 * organisation, or any caller predicate, each loading ParentOrganisation and Admins.
 */
using System.Linq.Expressions;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities;

namespace LANBERO.Application.Web.UseCases.Clients.Specification
{
    public class GetClientsSpecification : BaseSpecification<UserOrganisation>
    {
        public GetClientsSpecification() : base()
        {
            Include();
        }
        /// <summary>
        /// The null test comes first, so top-level organisations, which have no parent, never
        /// match.
        /// </summary>
        public GetClientsSpecification(Guid parentOrganisation) : base(x => x.ParentOrganisation != null && x.ParentOrganisation.Id == parentOrganisation)
        {
            Include();
        }
        public GetClientsSpecification(Expression<Func<UserOrganisation, bool>> predicate) : base(predicate)
        {
            Include();
        }

        private void Include()
        {
            AddInclude("ParentOrganisation");
            AddInclude("Admins");
        }
    }
}
