/*
 * Signs users in and reads their flags, roles and permissions from the AUT tables through DbHelper
 * on the default connection. Login and the public GetUser both end in the private GetUser, which
 * appends a fixed WHERE clause and maps only the first row to an AUT_User.
 */
using System.Data;
using Logic.Database;
using Logic.Helpers;
using Logic.Models.Auth;

namespace Logic.Managers.Auth
{
    public class AUT_UserManager
    {
        /// <summary>El usuario con ese nombre y contraseña; null si no coinciden.</summary>
        public AUT_User Login(string userName, string password)
        {
            // The password is encrypted before the comparison, so the stored column must hold
            // Encrypt's Base64 output. Encrypt is deterministic, so the same password always gives
            // the same text.
            return GetUser("UserName = @userName AND Password = @password", new { userName, password = EncryptionHelper.Encrypt(password) });
        }

        /// <summary>El usuario con ese id y sus permisos por área; null si no existe.</summary>
        public AUT_User GetUser(int idUser)
        {
            return GetUser("Id_User = @idUser", new { idUser });
        }

        /// <summary>
        /// Only the two fixed clauses above are appended to the SQL, and their values travel as
        /// parameters. Returns null when no row matches.
        /// </summary>
        private static AUT_User GetUser(string where, object parameters)
        {
            return DbHelper.GetTable(
                "SELECT Id_User, EnableFinances, EnableShopping, EnableBudgets, IsSuperUser FROM AUT_User WHERE " + where,
                parameters)
                .Rows.Cast<DataRow>().Select(row => new AUT_User
                {
                    Id_User = Convert.ToInt32(row["Id_User"]),
                    EnableFinances = Convert.ToBoolean(row["EnableFinances"]),
                    EnableShopping = Convert.ToBoolean(row["EnableShopping"]),
                    EnableBudgets = Convert.ToBoolean(row["EnableBudgets"]),
                    IsSuperUser = Convert.ToBoolean(row["IsSuperUser"])
                }).FirstOrDefault();
        }

        public void InsertEntryRegistration(int idUser, string area)
        {
            // DateEntry is the local time of the machine running this code.
            DbHelper.Execute("INSERT INTO AUT_EntryRegistration (Id_User, Area, DateEntry) VALUES (@idUser, @area, @DateEntry)",
                new { idUser, area, DateEntry = DateTime.Now });
        }

        public List<AUT_UserRoles> GetRoles(int idUser)
        {
            return DbHelper.GetTable("SELECT r.RoleName FROM AUT_UserRole u JOIN AUT_Role r ON r.Role_ID = u.Role_ID WHERE u.Id_User = @idUser", new { idUser })
                .Rows.Cast<DataRow>().Select(row => new AUT_UserRoles { RoleName = row["RoleName"] as string }).ToList();
        }

        public bool IsUserAllowed(int idUser, string permission)
        {
            // True when any role of the user grants that permission; duplicate grants only raise
            // the count.
            return Convert.ToInt32(DbHelper.Scalar(
                "SELECT COUNT(*) FROM AUT_UserRole u JOIN AUT_RolePermission p ON p.Role_ID = u.Role_ID WHERE u.Id_User = @idUser AND p.Permission = @permission",
                new { idUser, permission })) > 0;
        }
    }
}
