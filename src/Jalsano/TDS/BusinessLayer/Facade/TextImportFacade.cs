using System;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Mono.Data.Sqlite;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    /// <summary>
    /// The month's imported payment records: the unmatched ones are the exception report, the
    /// matched ones become challans.
    /// </summary>
    public class TextImportFacade
    {
        /// <summary>
        /// The month's records with isMatched as given, of one section or (0) all.
        /// </summary>
        public DataTable GetDifferedAmount(int month, int branchID, int formType, int finYear, int sectionID, bool isMatched)
        {
            return DataHelper.Query("SELECT t.deductee_name AS [Deductee Name], t.pan AS PAN, IFNULL(s.section_name, '') AS Section, t.amount_paid AS [Amount Paid], t.tds_amount AS [TDS Amount]" +
                " FROM text_import t LEFT JOIN tax_section s ON s.section_id = t.section_id WHERE t.month = @p0 AND t.branch_id = @p1 AND t.form_type = @p2 AND t.fin_year = @p3" +
                " AND (@p4 = 0 OR t.section_id = @p4) AND t.is_matched = @p5 ORDER BY t.text_import_id", month, branchID, formType, finYear, sectionID, isMatched);
        }

        /// <summary>
        /// Makes one auto-generated challan per section from the month's matched records that have
        /// none yet; formType is "24Q", "26Q", "27Q" or "27EQ". False when there was nothing to make.
        /// </summary>
        public bool SaveChallaninSqlBranchWise(int month, int finYear, int branchID, string formType)
        {
            int form = (int)(formType == "24Q" ? FormType.Form24 : formType == "27Q" ? FormType.Form27 : formType == "27EQ" ? FormType.Form27E : FormType.Form26);
            int quarter = month < 4 ? 4 : (month - 1) / 3;
            using (SqliteConnection connection = DataHelper.Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                DataTable sections = DataHelper.Query(connection, "SELECT section_id, SUM(tds_amount) AS tds_amount FROM text_import WHERE month = @p0 AND fin_year = @p1 AND branch_id = @p2" +
                    " AND form_type = @p3 AND is_matched = 1 AND challan_id IS NULL GROUP BY section_id", month, finYear, branchID, form);
                foreach (DataRow row in sections.Rows)
                {
                    DataHelper.Execute(connection, "INSERT INTO challan (branch_id, form_type, quarter, serial_no, section_id, income_tax, total_amount, mode_of_payment, is_auto_generated)" +
                        " VALUES (@p0, @p1, @p2, (SELECT IFNULL(MAX(serial_no), 0) + 1 FROM challan WHERE branch_id = @p0 AND form_type = @p1 AND quarter = @p2), @p3, @p4, @p4, 2, 1)",
                        branchID, form, quarter, row["section_id"], row["tds_amount"]);
                    DataHelper.Execute(connection, "UPDATE text_import SET challan_id = last_insert_rowid() WHERE month = @p0 AND fin_year = @p1 AND branch_id = @p2 AND form_type = @p3" +
                        " AND is_matched = 1 AND challan_id IS NULL AND section_id = @p4", month, finYear, branchID, form, row["section_id"]);
                }
                transaction.Commit();
                return sections.Rows.Count > 0;
            }
        }
    }
}
