/*
 * Builds a short-lived signed token that carries the sign-up view setting. The handler loads every
 * SiteSettings row whose SettingId is "SignUpSetting" and copies each row onto the SignUpSetting
 * property named by its Key. It then puts SignUpView into a "view" claim of a JWT for a random
 * subject, which expires after 360 seconds.
 */
using System.Reflection;
using JWTTokenHelper;
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Shared.DTOs;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.ValueObjects;
using Utilities;

namespace LANBERO.Application.Web.UseCases.ApplicationSettings.Commands
{
    public class IntSignupCommand: IRequest<UserToken>
    {
        public IntSignupCommand() { }
        public class GetSignUpSettingsHandler : RequestHandler<IntSignupCommand, SiteSettings, UserToken>
        {
            private readonly JwtConfig jwtConfig;
            public GetSignUpSettingsHandler(IUnitOfWork unitOfWork, JwtConfig jwtConfig) : base(unitOfWork)
            {
                this.jwtConfig = jwtConfig;
            }

            protected override async Task<UserToken> HandleRequest(IntSignupCommand request, CancellationToken cancellationToken)
            {
                IEnumerable<SiteSettings> values = await repository.Find(x => x.SettingId == "SignUpSetting");
                var signUpSetting = new SignUpSetting();

                foreach (var setting in values)
                {
                    // Keys with no matching writable property are skipped. A value that
                    // Convert.ChangeType cannot turn into the property's type throws and ends the
                    // request.
                    var property = typeof(SignUpSetting).GetProperty(setting.Key);
                    if (property != null && property.CanWrite)
                    {
                        property.SetValue(signUpSetting, Convert.ChangeType(setting.Value, property.PropertyType));
                    }
                }

                var source = new (string, string)[]
                {
                    ("view", signUpSetting.SignUpView??"")
                };
                // The same count sets the absolute expiry, ExpirySeconds and the lifetime handed
                // to UserToken.
                var seconds = 360;

                return UserToken.Create(JwtTokenUtility.GenerateToken(new TokenGenerateContext
                {
                    Config = jwtConfig,
                    Expiry = DateTime.UtcNow.AddSeconds(seconds),
                    Name = "",
                    Subject = Guid.NewGuid().ToString(),
                    ExpirySeconds = seconds,
                    ClaimsSource = source
                }), seconds);
            }
        }
    }
}
