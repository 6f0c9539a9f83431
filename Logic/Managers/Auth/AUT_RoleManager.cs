/*
 * Checks by exact, case-sensitive name whether a role is in a list.
 */
using Logic.Models.Auth;

namespace Logic.Managers.Auth
{
    public static class AUT_RoleManager
    {
        public static bool IsRoleInList(List<AUT_UserRoles> roles, string roleName)
        {
            return roles.Any(r => r.RoleName == roleName);
        }
    }
}
