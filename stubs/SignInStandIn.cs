// Stand-in for the sign-in, company/branch and year selection screens of the larger program,
// which are not part of this project. It signs in the user that Web.config names, from the
// users table, and fills the session as those screens would.
using System;
using System.Configuration;
using System.Data;
using System.Web.SessionState;
using Jalsano;
using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer;
using Jalsano.WebLicense;

public static class SignInStandIn
{
    public static void SignIn(HttpSessionState session)
    {
        DataTable users = DataHelper.Query("SELECT u.*, IFNULL(b.tan, '') AS tan FROM users u LEFT JOIN branch b ON b.branch_id = u.branch_id WHERE u.user_id = @p0",
            Common.ConvertToInt(ConfigurationManager.AppSettings["SignInUserID"]));
        if (users.Rows.Count == 0)
        {
            return;
        }
        DataRow user = users.Rows[0];
        SessionHelper current = SessionHelper.Current;
        current.SelectedBranchID = Convert.ToInt32(user["branch_id"]);
        current.FinancialYear = Convert.ToInt32(user["fin_year"]);
        current.FinYear = current.FinancialYear.ToString();
        current.TAN = Convert.ToString(user["tan"]);
        current.IsAuditTrial = ApplicationHelper.Current.License.Features[current.FinancialYear].AccessControls[Access.AuditTrail];
        current.AuthenticationService = new AuthenticationService
        {
            AuthenticatedUser = new AuthenticatedUser
            {
                UserID = Convert.ToInt32(user["user_id"]),
                UserName = Convert.ToString(user["user_name"]),
                IsSuperAdmin = Convert.ToInt32(user["is_super_admin"]) == 1
            }
        };
        session["SelectTheme"] = ConfigurationManager.AppSettings["Theme"];
        session["IsChecker"] = Convert.ToInt32(user["is_checker"]) == 1 ? "1" : "0";
    }
}
