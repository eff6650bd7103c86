/*
 * Selects the UserResetToken whose code matches and is not yet expired, loading its User and that
 * user's UserAccount through one include path.
 */
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Application.Web.UseCases.Passwords.Specifications
{
    public class ResetTokenWithUserSpecification : BaseSpecification<UserResetToken>
    {
        public ResetTokenWithUserSpecification(string resetCode)
            : base(x => x.ResetCode == resetCode && x.Expired == false)
        {
            Include();
        }

        private void Include()
        {
            AddInclude("User.UserAccount");
        }
    }
}
