using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class DeductorFacade
    {
        /// <summary>
        /// The deductor of the branch for the form and quarter; an empty one when there is none.
        /// </summary>
        public Deductor GetDeductorDetail(int branchID, int formType, Quarter quarter)
        {
            return GetDeductors("WHERE branch_id = @p0 AND form_type = @p1 AND quarter = @p2", branchID, formType, quarter).FirstOrDefault() ?? new Deductor();
        }

        /// <summary>
        /// The TAN sent for challan verification; it is given only where the licence has
        /// challan verification.
        /// </summary>
        public string GetDeductorTAN(int branchID, bool isVerificationLicensed)
        {
            return isVerificationLicensed ? Common.ConvertToString(DataHelper.Scalar("SELECT tan FROM deductor WHERE branch_id = @p0 LIMIT 1", branchID)) : string.Empty;
        }

        public void SaveDataAudit(string code, int userID, string remarks, int branchID)
        {
            DataHelper.Execute("INSERT INTO data_audit (code, user_id, remarks, branch_id, created) VALUES (@p0, @p1, @p2, @p3, @p4)", code, userID, remarks, branchID, DateTime.Now);
        }

        internal List<Deductor> GetDeductors(string where, params object[] args)
        {
            return DataHelper.Query("SELECT * FROM deductor " + where, args).Rows.Cast<DataRow>().Select(row => new Deductor
            {
                Quarter = (Quarter)Convert.ToInt32(row["quarter"]),
                StatusID = Convert.ToInt32(row["status_id"]),
                DeductorTypeID = Convert.ToInt32(row["deductor_type_id"]),
                CategoryCode = Convert.ToString(row["category_code"]),
                TAN = Convert.ToString(row["tan"])
            }).ToList();
        }
    }
}
