/*
 * Reads and sums the TDS part payments that challans can be linked to, and reads or updates the
 * month's master_parking row. The unlinked-payment search shares one FROM/WHERE text across the
 * paged list, the count and the full id list, so all three agree on which rows match. Each of them
 * passes the same ten filter values as @p0..@p9 in the same order. A part payment counts as linked
 * once any deduction_link row names it. Tax deducted is income tax plus surcharge plus education
 * cess in the filters, the ordering and TaxDeducted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Mono.Data.Sqlite;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class DeductionFacade
    {
        /// <summary>
        /// Part payments of the branch and form that no challan is linked to, with the search
        /// filters (-1, "", DefaultDate and 0 mean no filter).
        /// </summary>
        private const string UnlinkedFrom =
            " FROM part_payment p JOIN deduction d ON d.deduction_id = p.deduction_id LEFT JOIN tax_section s ON s.section_id = d.section_id" +
            " WHERE d.branch_id = @p0 AND d.form_type = @p1 AND NOT EXISTS (SELECT 1 FROM deduction_link l WHERE l.part_payment_id = p.part_payment_id)" +
            " AND (@p2 <= 0 OR d.section_id = @p2) AND (@p3 = '' OR d.deductee_name LIKE '%' || @p3 || '%') AND (@p4 <= 0 OR d.quarter = @p4)" +
            " AND (@p5 = '1900-01-01' OR p.deducted_date >= @p5) AND (@p6 = '1900-01-01' OR p.deducted_date <= @p6) AND (@p7 <= 0 OR d.deductee_code = @p7)" +
            " AND (@p8 = 0 OR p.income_tax + p.surcharge + p.education_cess >= @p8) AND (@p9 = 0 OR p.income_tax + p.surcharge + p.education_cess <= @p9)";

        /// <summary>
        /// Order 0 lists the highest tax deducted first, any other the lowest.
        /// </summary>
        private static string UnlinkedOrder(int order)
        {
            // Ties on tax are broken by deduction serial number and then part payment id, which
            // gives every row a fixed place for LIMIT/OFFSET paging.
            return " ORDER BY p.income_tax + p.surcharge + p.education_cess" + (order == 0 ? " DESC" : string.Empty) + ", d.serial_no, p.part_payment_id";
        }

        public List<TaxSections> GetTaxSections(int branchID, int formType, int quarter)
        {
            return TaxSectionFacade.GetTaxSections("WHERE form_type = @p0 ORDER BY section_id", formType);
        }

        public List<BaseDeduction> GetUnlinkedDeductions(int branchID, int formType, int sectionID, string deducteeName, int quarter, DateTime deductedFrom, DateTime deductedTo,
            int deducteeCode, int pageIndex, int pageSize, bool isSuperAdmin, bool isAuditTrial, double taxDeductedFrom, double taxDeductedTo, int order)
        {
            // COUNT(*) OVER () is worked out before LIMIT, so each row's RecordCount is the total
            // number of matches over all pages. DefaultDate dates bind as "1900-01-01", which
            // switches the date filters off. Pass "" for no name filter: null binds as NULL, the
            // condition is then unknown, and no row matches.
            return DataHelper.Query("SELECT p.*, d.serial_no, d.deductee_name, d.quarter, d.section_id, IFNULL(s.section_name, '') AS section_name, COUNT(*) OVER () AS record_count" +
                UnlinkedFrom + UnlinkedOrder(order) + " LIMIT @p10 OFFSET @p11", branchID, formType, sectionID, deducteeName, quarter, deductedFrom, deductedTo, deducteeCode, taxDeductedFrom, taxDeductedTo,
                pageSize, (pageIndex - 1) * pageSize).Rows.Cast<DataRow>().Select(row => new BaseDeduction
                {
                    DeductionID = Convert.ToInt32(row["deduction_id"]),
                    PartPaymentID = Convert.ToInt32(row["part_payment_id"]),
                    DeductionSerialNo = Convert.ToInt32(row["serial_no"]),
                    DeducteeName = Convert.ToString(row["deductee_name"]),
                    Quarter = "Quarter" + Convert.ToInt32(row["quarter"]),
                    SectionID = Convert.ToInt32(row["section_id"]),
                    SectionName = Convert.ToString(row["section_name"]),
                    IncomeTax = Convert.ToDouble(row["income_tax"]),
                    Surcharge = Convert.ToDouble(row["surcharge"]),
                    EducationCess = Convert.ToDouble(row["education_cess"]),
                    TaxDeducted = Convert.ToDouble(row["income_tax"]) + Convert.ToDouble(row["surcharge"]) + Convert.ToDouble(row["education_cess"]),
                    DeductedDate = DataHelper.ToDate(row["deducted_date"]),
                    RecordCount = Convert.ToInt32(row["record_count"])
                }).ToList();
        }

        /// <summary>
        /// Uses the same FROM/WHERE and arguments as the page query without paging, so it equals
        /// the RecordCount of any non-empty page.
        /// </summary>
        public int GetUnLinkedDeductionsCount(int branchID, int formType, int sectionID, string deducteeName, int quarter, DateTime deductedFrom, DateTime deductedTo,
            int deducteeCode, bool isSuperAdmin, bool isAuditTrial, double taxDeductedFrom, double taxDeductedTo)
        {
            return Convert.ToInt32(DataHelper.Scalar("SELECT COUNT(*)" + UnlinkedFrom, branchID, formType, sectionID, deducteeName, quarter, deductedFrom, deductedTo, deducteeCode,
                taxDeductedFrom, taxDeductedTo));
        }

        /// <summary>
        /// Returns every matching row, unpaged, in the same order as the page list, but only the
        /// ids and the quarter.
        /// </summary>
        public List<PartPayment> GetAllUnlinkedDeductionsonSearch(int branchID, int formType, int sectionID, string deducteeName, int quarter, DateTime deductedFrom,
            DateTime deductedTo, int deducteeCode, double taxDeductedFrom, double taxDeductedTo, int order)
        {
            return DataHelper.Query("SELECT p.deduction_id, p.part_payment_id, d.quarter" + UnlinkedFrom + UnlinkedOrder(order), branchID, formType, sectionID, deducteeName, quarter,
                deductedFrom, deductedTo, deducteeCode, taxDeductedFrom, taxDeductedTo).Rows.Cast<DataRow>().Select(row => new PartPayment
                {
                    DeductionID = Convert.ToInt32(row["deduction_id"]),
                    PartPaymentID = Convert.ToInt32(row["part_payment_id"]),
                    Quarter = Convert.ToInt32(row["quarter"])
                }).ToList();
        }

        /// <summary>
        /// Sums the chosen part payments. IsSectionSame is their section, or "-1" when they are of
        /// several; IsDeducteeCodeSame (asked for with isSB) is "1" for company deductees, "2" for
        /// non-company ones, "-1" when mixed.
        /// </summary>
        public DeductionAmount GetSelectedDeductionAmount(List<PartPayment> partPayments, int branchID, int formType, bool isSB)
        {
            List<DataRow> rows;
            using (SqliteConnection connection = DataHelper.Open())
            {
                // Runs one query per chosen item on a single shared connection. An item whose two
                // ids do not belong together, or whose deduction is in another branch or form,
                // returns no row and adds nothing.
                rows = partPayments.Select(item => DataHelper.Query(connection, "SELECT p.income_tax, p.surcharge, p.education_cess, d.section_id, d.deductee_code FROM part_payment p" +
                    " JOIN deduction d ON d.deduction_id = p.deduction_id WHERE p.part_payment_id = @p0 AND p.deduction_id = @p1 AND d.branch_id = @p2 AND d.form_type = @p3",
                    item.PartPaymentID, item.DeductionID, branchID, formType)).SelectMany(table => table.Rows.Cast<DataRow>()).ToList();
            }
            // Section ids and deductee codes are compared as text. For example, rows of sections
            // 3, 3 and 5 give {"3","5"}, so IsSectionSame is "-1", while no rows at all give "0".
            var sections = rows.Select(row => Convert.ToString(row["section_id"])).Distinct().ToList();
            var codes = rows.Select(row => Convert.ToString(row["deductee_code"])).Distinct().ToList();
            // When isSB is false, or nothing matched, IsDeducteeCodeSame is "0" whatever the rows
            // hold. An empty selection gives zero sums.
            return new DeductionAmount
            {
                IncomeTax = rows.Sum(row => Convert.ToDouble(row["income_tax"])),
                Surcharge = rows.Sum(row => Convert.ToDouble(row["surcharge"])),
                EducationCess = rows.Sum(row => Convert.ToDouble(row["education_cess"])),
                IsSectionSame = sections.Count == 1 ? sections[0] : (sections.Count == 0 ? "0" : "-1"),
                IsDeducteeCodeSame = !isSB || codes.Count == 0 ? "0" : (codes.Count == 1 ? codes[0] : "-1")
            };
        }

        /// <summary>
        /// An aggregate without GROUP BY always returns one row, and IFNULL turns the NULL sums of
        /// a challan with no links into 0, so Rows[0] exists and the amounts read 0.
        /// </summary>
        public DeductionAmount GetLinkedDeductionsAmount(int challanID)
        {
            DataRow row = DataHelper.Query("SELECT IFNULL(SUM(p.income_tax), 0) AS income_tax, IFNULL(SUM(p.surcharge), 0) AS surcharge, IFNULL(SUM(p.education_cess), 0) AS education_cess" +
                " FROM deduction_link l JOIN part_payment p ON p.part_payment_id = l.part_payment_id WHERE l.challan_id = @p0", challanID).Rows[0];
            return new DeductionAmount
            {
                IncomeTax = Convert.ToDouble(row["income_tax"]),
                Surcharge = Convert.ToDouble(row["surcharge"]),
                EducationCess = Convert.ToDouble(row["education_cess"])
            };
        }

        /// <summary>
        /// Master parking for a month of the financial year: the TDS amount (TotalAmount), the
        /// parked amount (Amount) and its account.
        /// </summary>
        public Deduction GetAutoGeneratedMismatchAmt(int branchID, string formType, int month, int finYear)
        {
            // Looks the row up by the ForPeriod key, e.g. month 2 of finYear 2024 gives "22025".
            // With no row, the amounts stay 0 and AccountNo is "", not null.
            DataTable rows = DataHelper.Query("SELECT tds_amount, parked_amount, account_no FROM master_parking WHERE branch_id = @p0 AND form_type = @p1 AND for_period = @p2",
                branchID, formType, ForPeriod(month, finYear));
            return rows.Rows.Count == 0 ? new Deduction { AccountNo = string.Empty } : new Deduction
            {
                TotalAmount = Convert.ToDouble(rows.Rows[0]["tds_amount"]),
                Amount = Convert.ToDouble(rows.Rows[0]["parked_amount"]),
                AccountNo = Convert.ToString(rows.Rows[0]["account_no"])
            };
        }

        /// <summary>
        /// Returns the number of rows changed. It is 0 when no master_parking row has that key,
        /// because this method only updates. forPeriod must use the ForPeriod form.
        /// </summary>
        public int UpdateParkedAmount(int branchID, string formType, string forPeriod, double parkedAmount, string accountNo)
        {
            return DataHelper.Execute("UPDATE master_parking SET parked_amount = @p3, account_no = @p4 WHERE branch_id = @p0 AND form_type = @p1 AND for_period = @p2",
                branchID, formType, forPeriod, parkedAmount, accountNo);
        }

        /// <summary>
        /// A month of the financial year as month and calendar year, e.g. 52024 or 12025 for
        /// 2024-25.
        /// </summary>
        internal static string ForPeriod(int month, int finYear)
        {
            // Months 1 to 3 take the next calendar year. For 2024-25, month 12 gives "122024" and
            // month 1 gives "12025".
            return month.ToString() + (month < 4 ? finYear + 1 : finYear);
        }
    }
}
