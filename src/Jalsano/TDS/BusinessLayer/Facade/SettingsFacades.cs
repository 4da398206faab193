/*
 * Small read facades over single tables, each making one DataHelper call and mapping the rows to
 * business objects. Each handles a missing row in its own way. GetCompanyBranch falls back to
 * empty strings, while GetDefaultSettings and GetQSSData return null. IsExcludeChallanBranch
 * returns false, and the list readers return empty lists. TaxSectionFacade's helper also serves
 * DeductionFacade, which passes its own WHERE text and arguments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Company;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class CommonFacade
    {
        /// <summary>
        /// True once a regular or correction return is filed for the branch, form and quarter.
        /// </summary>
        public bool IsEReturnGenerated(int branchID, int formType, int quarter)
        {
            // Any ereturn row for the branch, form and quarter counts; the query does not look at
            // the kind of return.
            return Convert.ToInt32(DataHelper.Scalar("SELECT COUNT(*) FROM ereturn WHERE branch_id = @p0 AND form_type = @p1 AND quarter = @p2", branchID, formType, quarter)) > 0;
        }
    }

    public class CompanyFacade
    {
        public bool IsExcludeChallanBranch(int branchID)
        {
            // Common.ConvertToInt turns a missing branch (null scalar) or a NULL column into 0, so
            // only a stored 1 excludes the branch; a 2, for example, gives false.
            return Common.ConvertToInt(DataHelper.Scalar("SELECT exclude_challan FROM branch WHERE branch_id = @p0", branchID)) == 1;
        }

        public CompanyBranch GetCompanyBranch(int branchID)
        {
            // Both fields fall back to "" when no branch has that id.
            DataTable rows = DataHelper.Query("SELECT code, parent_branch_name FROM branch WHERE branch_id = @p0", branchID);
            return new CompanyBranch
            {
                Code = rows.Rows.Count > 0 ? Convert.ToString(rows.Rows[0]["code"]) : string.Empty,
                ParentBranchName = rows.Rows.Count > 0 ? Convert.ToString(rows.Rows[0]["parent_branch_name"]) : string.Empty
            };
        }
    }

    public class DefaultSettingsFacade
    {
        /// <summary>
        /// The default mode of payment, the quarter locks and the locked months (month names such
        /// as "Apr,May"); null when there are no settings.
        /// </summary>
        public DefaultSettings GetDefaultSettings()
        {
            // The query has no ORDER BY, so if the table holds several rows, which one comes first
            // is not fixed.
            DataTable rows = DataHelper.Query("SELECT * FROM default_settings LIMIT 1");
            if (rows.Rows.Count == 0)
            {
                return null;
            }
            DataRow row = rows.Rows[0];
            // mode_of_payment and the four lock columns must be non-null, because Convert.ToInt32
            // throws on DBNull. A lock counts as on only when it holds 1.
            return new DefaultSettings
            {
                ModeOfPayment = (ModeOfPayment)Convert.ToInt32(row["mode_of_payment"]),
                LockQ1 = Convert.ToInt32(row["lock_q1"]) == 1,
                LockQ2 = Convert.ToInt32(row["lock_q2"]) == 1,
                LockQ3 = Convert.ToInt32(row["lock_q3"]) == 1,
                LockQ4 = Convert.ToInt32(row["lock_q4"]) == 1,
                LockedMonths = Convert.ToString(row["locked_months"])
            };
        }
    }

    public class UserRolesFacade
    {
        /// <summary>
        /// Each user_licence row becomes one feature, and only is_assigned = 1 counts as assigned.
        /// A user with no rows gets an empty Features list.
        /// </summary>
        public UserRoles GetLicences(int userID)
        {
            return new UserRoles
            {
                Features = DataHelper.Query("SELECT feature_name, is_assigned FROM user_licence WHERE user_id = @p0", userID).Rows.Cast<DataRow>()
                    .Select(row => new UserFeature { FeatureName = Convert.ToString(row["feature_name"]), IsAssigned = Convert.ToInt32(row["is_assigned"]) == 1 }).ToList()
            };
        }
    }

    public class ReturnStatusFacade
    {
        /// <summary>
        /// The latest quarterly statement status received for the return; null when none came.
        /// </summary>
        public QSSData GetQSSData(int branchID, int formType, int quarter, string finYear)
        {
            // Only the newest status by last_received_date is read. ToDate reads text not in
            // yyyy-MM-dd form as 1 January 1900.
            DataTable rows = DataHelper.Query("SELECT qss_record, last_received_date FROM qss WHERE branch_id = @p0 AND form_type = @p1 AND quarter = @p2 AND fin_year = @p3" +
                " ORDER BY last_received_date DESC LIMIT 1", branchID, formType, quarter, finYear);
            return rows.Rows.Count == 0 ? null : new QSSData
            {
                QSSRecord = Convert.ToString(rows.Rows[0]["qss_record"]),
                LastReceivedDate = DataHelper.ToDate(rows.Rows[0]["last_received_date"])
            };
        }
    }

    public class TaxSectionFacade
    {
        public List<TaxSections> GetTaxSections()
        {
            return GetTaxSections("ORDER BY section_id");
        }

        internal static List<TaxSections> GetTaxSections(string where, params object[] args)
        {
            return DataHelper.Query("SELECT * FROM tax_section " + where, args).Rows.Cast<DataRow>().Select(row => new TaxSections
            {
                SectionId = Convert.ToInt32(row["section_id"]),
                FormType = (FormType)Convert.ToInt32(row["form_type"]),
                TaxName = Convert.ToString(row["tax_name"]),
                SectionName = Convert.ToString(row["section_name"]),
                ShortDesc = Convert.ToString(row["short_desc"]),
                Description = Convert.ToString(row["description"])
            }).ToList();
        }
    }
}
