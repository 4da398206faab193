/*
 * Drives the challan page's deduction features through Browser. The tests cover making a challan
 * from selected unlinked deductions, linking deductions to a saved challan, confirming a link of
 * the other deductee type and showing the amount still free to link. Each test seeds a fresh
 * database with challan and deduction rows written as SQL. It then clicks buttons and sets fields,
 * and checks the page's text and the deduction_link table.
 */
using System.Linq;
using Xunit;

namespace ChallanTests
{
    /// <summary>
    /// Challans made from deductions, deductions linked to challans and the amount left to link.
    /// </summary>
    public class DeductionTests
    {
        /// <summary>
        /// Deductions of branch 1, 26Q, quarter 1, one part payment each: id, name, deductee code,
        /// section, income tax.
        /// </summary>
        internal static string Deductions(params object[] rows)
        {
            // Items are read five at a time. rows.Length / 5 truncates, so extra items beyond a
            // multiple of five are ignored. Each deduction gets one part payment with the same id,
            // holding the income tax. For example, (1, "Alpha Ltd", 1, 2, 800) gives deduction 1
            // of deductee code 1 and section 2, and part payment 1 of 800.
            return string.Concat(Enumerable.Range(0, rows.Length / 5).Select(i => string.Format(
                "INSERT INTO deduction VALUES ({0}, 1, 2, 1, {0}, '{1}', {2}, {3}); INSERT INTO part_payment VALUES ({0}, {0}, {4}, 0, 0, '2024-05-10');",
                rows[i * 5], rows[i * 5 + 1], rows[i * 5 + 2], rows[i * 5 + 3], rows[i * 5 + 4])));
        }

        /// <summary>
        /// Row n becomes the two-digit control name ctl0n, so 1 ticks "ctl01". The values only go
        /// into Fields and are sent with the next Click or PostBack.
        /// </summary>
        internal static Browser Select(Browser page, params int[] items)
        {
            foreach (int item in items)
            {
                page.Set("rptrUnlinkedDeduction$ctl" + item.ToString("00") + "$chkSelect", "on");
            }
            page.Set("hdnIsChecked", "False");
            return page;
        }

        [Fact]
        public void FromDeductionCreatesAChallanWithTheSelectedDeductionsLinked()
        {
            // Two deductions are in section 2 (800 and 700) and one is in section 3 (300) with
            // deductee code 2.
            var page = new Browser(Deductions(1, "Alpha Ltd", 1, 2, 800, 2, "Beta Ltd", 1, 2, 700, 3, "Gamma", 2, 3, 300), PageTests.Form26).Open();

            page.Click("btnFromDeduction");
            Assert.Equal(3, page.Rows("rptrUnlinkedDeduction").Count);
            Assert.Equal("Quarter1", page.Rows("rptrUnlinkedDeduction")[0][3]);

            // Searching section 2 leaves Alpha Ltd and Beta Ltd, so the third deduction's 300 is
            // out of the sum.
            page.Click("btnPopUpSearch", "cmbUnLinkDeductionSection", "2");
            Assert.Equal(new[] { "Alpha Ltd", "Beta Ltd" }, page.Rows("rptrUnlinkedDeduction").Select(row => row[2]));
            Assert.Equal("Showing 1-2 of 2 [Page 1 of 1]", page.Text("lblPopUpGridStatus"));

            // Ticking both rows gives 800 + 700 = 1500, shown with no decimals.
            Select(page, 1, 2).Click("btnDeductionAmount");
            Assert.Equal("1500", page.Text("txtFromDedIncomeTax"));
            Assert.Equal("1500", page.Text("txtFromDedTaxDeduction"));

            page.Click("btnDeductionLink");
            Assert.Equal("1500", page.Text("txtIncomeTax"));
            Assert.Equal("1500", page.Text("txtTotalAmount"));

            page.Click("btnSave", "cmbNatureOfPayment", "2", "cmbModeOfPayment", "2", "txtBankChallanNo", "12345", "dateeditPaidDate", "15/05/2024",
                "txtBankCode", "0350218", "hdnBankID", "350218");

            Assert.True(page.Alerted("Record Saved Sucessfully"));
            // "1:1,2" reads as challan serial 1 with part payments 1 and 2 linked.
            Assert.Equal("1:1,2", Browser.Sql("SELECT c.serial_no || ':' || group_concat(l.part_payment_id) FROM challan c JOIN deduction_link l ON l.challan_id = c.challan_id"));
            // Cell 19 of the challan list (the twentieth cell) shows "Yes" once deductions are
            // linked.
            Assert.Equal("Yes", page.Rows().Single()[19]);

            // A second pass through the same three buttons, with PageTests.NewChallan's values,
            // saves another challan.
            page.Click("btnFromDeduction").Click("btnDeductionLink").Click("btnSave", PageTests.NewChallan);
            Assert.True(page.Alerted("Record Saved Sucessfully"));
            Assert.Equal("2", Browser.Sql("SELECT COUNT(*) FROM challan"));
        }

        [Fact]
        public void LinkDeductionLinksTheSelectedDeductionsToTheSavedChallan()
        {
            // Both deductions have deductee code 2, so no confirmation comes up here, unlike the
            // next test.
            var page = new Browser(PageTests.Challans(1, 2, 1500, "2024-05-15") + Deductions(1, "Alpha Ltd", 2, 2, 800, 2, "Beta Ltd", 2, 2, 700), PageTests.Form26).Open();
            page.Click("btnEdit").Click("btnLinkDeduction");
            // The linked challan's income tax is shown with two decimals, while the deduction sums
            // below show none.
            Assert.Equal("1500.00", page.Text("txtLinkDedIncomeTax"));

            Select(page, 1).Click("btnDeductionAmount");
            Assert.Equal("800", page.Text("txtFromDedTaxDeduction"));
            page.Click("btnDeductionLink");

            Assert.Equal("1", Browser.Sql("SELECT group_concat(part_payment_id) FROM deduction_link"));
            Assert.Equal("Yes", page.Rows().Single()[19]);
        }

        [Fact]
        public void LinkingDeductionsOfTheOtherDeducteeTypeAsksAndTheConfirmedLinkDedCalculates()
        {
            // Alpha Ltd has deductee code 1 here, not 2, and Scheduling is granted. The page asks
            // for confirmation instead of filling the sums.
            var page = new Browser(PageTests.Challans(1, 2, 1500, "2024-05-15") + Deductions(1, "Alpha Ltd", 1, 2, 800), PageTests.Form26, "Scheduling").Open();
            page.Click("btnEdit").Click("btnLinkDeduction");

            Select(page, 1).Click("btnDeductionAmount");
            Assert.Contains("ConfirmLinkDed();", page.Html);

            // An empty event target with the argument "Link Ded" stands for the user accepting the
            // ConfirmLinkDed prompt. Only after this do the sums appear.
            page.PostBack("Link Ded");
            Assert.Equal("800", page.Text("txtFromDedIncomeTax"));

            page.Click("btnDeductionLink");
            Assert.Equal("1", Browser.Sql("SELECT group_concat(part_payment_id) FROM deduction_link"));
        }

        [Fact]
        public void CheckAmountAvailableShowsWhatIsLeftToLink()
        {
            // Part payment 1 (800) is already linked to challan 1.
            var page = new Browser(PageTests.Challans(1, 2, 1500, "2024-05-15") + Deductions(1, "Alpha Ltd", 2, 2, 800)
                + "INSERT INTO deduction_link (challan_id, deduction_id, part_payment_id, quarter) VALUES (1, 1, 1, 1);", PageTests.Form26).Open();

            page.Click("btnEdit").Click("btnCheckAmountAvailable");

            // The challan's 1500 less the 800 already linked leaves 700.
            Assert.Equal("Amount available to link :700", page.Text("lblAvalAmount"));
        }
    }
}
