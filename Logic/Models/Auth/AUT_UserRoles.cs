/*
 * Plain data holding only a role's name, with no logic.
 */
namespace Logic.Models.Auth
{
    public class AUT_UserRoles
    {
        public string RoleName { get; set; }
    }
}
