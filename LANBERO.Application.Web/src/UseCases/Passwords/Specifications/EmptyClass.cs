/*
 * Declares a class with no members in the specifications namespace.
 */
namespace LANBERO.Application.Web.UseCases.Passwords.Specifications
{
    public class EmptyClass
    {
    }
}
