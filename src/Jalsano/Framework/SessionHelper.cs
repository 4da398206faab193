/*
 * Keeps one SessionHelper per ASP.NET session, created on first use through Current, holding the
 * selected branch, financial year, TAN, audit flag and signed-in user. The properties start at 0,
 * null or false and nothing here sets them. BasePage.CheckAccessForControl reads
 * AuthenticationService.AuthenticatedUser.UserID, so sign-in must set these before that check
 * runs.
 */
using System.Web;

namespace Jalsano.Framework
{
    /// <summary>
    /// What sign-in and the branch and year selection keep for the signed-in user's session.
    /// </summary>
    public class SessionHelper
    {
        /// <summary>
        /// Gets or creates the instance under the session key "SessionHelper". It reads
        /// HttpContext.Current.Session directly, so it needs a request with session state.
        /// </summary>
        public static SessionHelper Current
        {
            get
            {
                var session = HttpContext.Current.Session;
                if (session["SessionHelper"] == null)
                {
                    session["SessionHelper"] = new SessionHelper();
                }
                return (SessionHelper)session["SessionHelper"];
            }
        }

        public int SelectedBranchID { get; set; }
        public int FinancialYear { get; set; }
        public string FinYear { get; set; }
        public string TAN { get; set; }
        public bool IsAuditTrial { get; set; }
        public AuthenticationService AuthenticationService { get; set; }
    }

    public class AuthenticationService
    {
        public AuthenticatedUser AuthenticatedUser { get; set; }
    }

    public class AuthenticatedUser
    {
        public int UserID { get; set; }
        public string UserName { get; set; }
        public bool IsSuperAdmin { get; set; }
    }
}
