/*
 * Tests the user manager against the database. Each test inserts its own users with unique names,
 * then checks login, lookup by id, role and permission queries, and the recording of entries.
 * Passwords are stored in the form EncryptionHelper.Encrypt produces, and Login is checked against
 * that stored value.
 */
using Logic.Database;
using Logic.Helpers;
using Logic.Managers.Auth;
using Xunit;

namespace BrataVan.Tests;

public class AuthTests
{
    /// <summary>
    /// Enables only the finances and budgets areas and leaves shopping and super user unset, which
    /// the tests read back as false; returns the new user's id.
    /// </summary>
    private static int NewUser(string name) => DbHelper.Insert(
        "INSERT INTO AUT_User (UserName, Password, EnableFinances, EnableBudgets) VALUES (@name, @password, @yes, @yes)",
        new { name, password = EncryptionHelper.Encrypt("Clave#1"), yes = true });

    [Fact]
    public void LoginAndGetUser_GiveUserAndAreaFlags_AndLoginRefusesWrongPassword()
    {
        // The GUID suffix keeps the user name unique across runs, so Login finds only this user.
        var name = "ana." + Guid.NewGuid();
        var id = NewUser(name);
        var manager = new AUT_UserManager();

        var user = manager.Login(name, "Clave#1");
        Assert.Equal((id, true, false, true, false), (user.Id_User, user.EnableFinances, user.EnableShopping, user.EnableBudgets, user.IsSuperUser));
        var byId = manager.GetUser(id);
        Assert.Equal((id, true, true, false), (byId.Id_User, byId.EnableFinances, byId.EnableBudgets, byId.IsSuperUser));
        // Only the first letter's case differs from the stored password, and Login returns null,
        // so the comparison is case-sensitive.
        Assert.Null(manager.Login(name, "clave#1"));
    }

    [Fact]
    public void RolesPermissionsAndEntries_AreReadAndRecordedPerUser()
    {
        var id = NewUser("luis." + Guid.NewGuid());
        var roleId = DbHelper.Insert("INSERT INTO AUT_Role (RoleName) VALUES ('Supervisor')");
        DbHelper.Execute("INSERT INTO AUT_UserRole (Id_User, Role_ID) VALUES (@id, @roleId)", new { id, roleId });
        DbHelper.Execute("INSERT INTO AUT_RolePermission (Role_ID, Permission) VALUES (@roleId, 'Filtrar Presupuestos')", new { roleId });
        var manager = new AUT_UserManager();

        var roles = manager.GetRoles(id);
        // IsRoleInList matches the role name given in AUT_Role, and a role the user was never
        // given is reported absent.
        Assert.True(AUT_RoleManager.IsRoleInList(roles, "Supervisor"));
        Assert.False(AUT_RoleManager.IsRoleInList(roles, "Sistemas"));
        Assert.True(manager.IsUserAllowed(id, "Filtrar Presupuestos"));
        // A fresh user with no roles gets no permission, so permissions come only through the
        // user's roles.
        Assert.False(manager.IsUserAllowed(NewUser("eva." + Guid.NewGuid()), "Filtrar Presupuestos"));

        manager.InsertEntryRegistration(id, "COMPRAS");
        Assert.Equal("COMPRAS", DbHelper.Scalar("SELECT Area FROM AUT_EntryRegistration WHERE Id_User = @id", new { id }));
    }
}
