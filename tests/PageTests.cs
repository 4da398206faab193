/*
 * Drives the challan page end to end: each test seeds the database with SQL, opens the page,
 * clicks buttons or posts field values as a user would, then checks both the rendered controls and
 * the stored rows read through Browser.Sql. Challans turns flat groups of four values into INSERT
 * statements so each test states its starting rows inline, ManyChallans builds long lists for
 * paging, and NewChallan holds the fields a save needs. The order of clicks within a test matters:
 * Save without a prior Edit inserts a new serial, while Save after Edit updates the shown row in
 * place.
 */
using System.Linq;
using Xunit;

namespace ChallanTests
{
    /// <summary>
    /// The page's jobs, each through the page as a user's requests would go.
    /// </summary>
    public class PageTests
    {
        /// <summary>
        /// Passed to Browser and expected again in the page's breadcrumb, so the opening test can
        /// tie the two together.
        /// </summary>
        internal const string Form26 = "Form26Q";

        /// <summary>
        /// Rows of challans of branch 1, 26Q, quarter 1: serial, section, income tax, paid date.
        /// </summary>
        internal static string Challans(params object[] rows)
        {
            // Each row consumes four arguments in order; a remainder under four is dropped by the
            // integer division. The serial is reused to build the bank challan number, so serial 2
            // gives '200', which EditShowsTheChosenChallan reads back from txtBankChallanNo.
            // Income tax also fills total_amount, and mode_of_payment 2 shows as Electronic (SBT)
            // when the row is edited.
            return string.Concat(Enumerable.Range(0, rows.Length / 4).Select(i => string.Format(
                "INSERT INTO challan (branch_id, form_type, quarter, serial_no, section_id, income_tax, total_amount, mode_of_payment, bank_challan_no, paid_date, bank_id)" +
                " VALUES (1, 2, 1, {0}, {1}, {2}, {2}, 2, '{0}00', '{3}', 350218);", rows[i * 4], rows[i * 4 + 1], rows[i * 4 + 2], rows[i * 4 + 3])));
        }

        /// <summary>
        /// Serials run from 1 to count with income tax 100 times the serial, so ManyChallans(23)
        /// gives 23 section 2 rows from 100 to 2300 on one date.
        /// </summary>
        internal static string ManyChallans(int count)
        {
            return Challans(Enumerable.Range(1, count).SelectMany(i => new object[] { i, 2, 100 * i, "2024-05-15" }).ToArray());
        }

        /// <summary>
        /// Alternating field name and value pairs, passed after the button name to Click. The paid
        /// date is entered as dd/MM/yyyy and is read back from SQL as 2024-05-15; txtBankCode keeps
        /// its leading zero while hdnBankID holds the number stored in bank_id.
        /// </summary>
        internal static string[] NewChallan =
        {
            "txtIncomeTax", "1500", "txtTotalAmount", "1500", "cmbNatureOfPayment", "2", "cmbModeOfPayment", "2", "txtBankChallanNo", "12345",
            "dateeditPaidDate", "15/05/2024", "txtBankCode", "0350218", "hdnBankID", "350218"
        };

        [Fact]
        public void OpeningThePageFillsItsListsAndShowsTheNotes()
        {
            // With a quarter_lock row seeded, the page is expected to show the bulk-lock note and
            // keep Save, From Deduction and Link Deduction disabled in every state.
            var page = new Browser("INSERT INTO quarter_lock VALUES (1, 2, 1);" + Challans(1, 2, 1000, "2024-05-15"), Form26).Open();

            Assert.Equal(200, page.Status);
            Assert.Equal(new[] { "Select", "94C - Contractors", "94J - Professional fees", "94A - Interest other than interest on securities" },
                page.Options("cmbNatureOfPayment").Take(4));
            // Only the first four nature-of-payment options are pinned; the rest are checked only
            // for having no 4IA entry.
            Assert.DoesNotContain(page.Options("cmbNatureOfPayment"), item => item.StartsWith("4IA"));
            Assert.Equal(new[] { "Select", "Over The Counter", "Electronic (SBT)" }, page.Options("cmbModeOfPayment"));
            Assert.Equal("Over The Counter", page.Selected("cmbModeOfPayment"));
            Assert.Equal("Showing 1-1 of 1 [Page 1 of 1]", page.Text("lblGridStatus"));
            Assert.Equal("ChallanTotal : Rs. 1000", page.Text("lblChallanTotal"));
            Assert.Equal("Note:Data can only be viewed. Quarter has locked in Bulk challan ", page.Text("lblBulk"));
            // The arrows are HTML-encoded in the markup, so the check matches -&gt; rather than
            // ->.
            Assert.Contains("Form26Q -&gt; Quarter1 -&gt; Challan Details", page.Html);
            // The empty name checks the freshly opened page; New and Edit are then clicked in
            // turn, and the name is the assertion message so a failure names its step.
            foreach (string button in new[] { "", "btnNew", "btnEdit" })
            {
                if (button.Length > 0) page.Click(button);
                Assert.False(page.IsEnabled("btnSave") || page.IsEnabled("btnFromDeduction") || page.IsEnabled("btnLinkDeduction"), button);
            }
        }

        [Fact]
        public void NewClearsTheSerialAndTotal()
        {
            var page = new Browser(Challans(1, 2, 1000, "2024-05-15"), Form26).Open();
            page.Click("btnEdit");
            Assert.Equal("1", page.Text("txtChallanSerialNo"));
            // The available-amount check appears only while a saved challan is being edited, and
            // New takes it away.
            Assert.True(page.Has("btnCheckAmountAvailable"));

            page.Click("btnNew");

            Assert.Equal("", page.Text("txtChallanSerialNo"));
            Assert.Equal("", page.Text("txtTotalAmount"));
            Assert.False(page.Has("btnCheckAmountAvailable"));

            // Saving after New inserts serial 2 next to serial 1, and an insert writes no
            // data_audit row.
            page.Click("btnSave", NewChallan);

            Assert.Equal("1:1000,2:1500", Browser.Sql("SELECT group_concat(serial_no || ':' || CAST(income_tax AS INTEGER)) FROM (SELECT * FROM challan ORDER BY serial_no)"));
            Assert.Equal(2, page.Rows().Count);
            Assert.Equal("0", Browser.Sql("SELECT COUNT(*) FROM data_audit"));
        }

        [Fact]
        public void SaveStoresANewChallanThenAnEditedOne()
        {
            var page = new Browser("", Form26).Open();

            page.Click("btnSave", NewChallan);

            // The alert text is matched exactly as the page spells it.
            Assert.True(page.Alerted("Record Saved Sucessfully"));
            Assert.Equal("1|2|1500|12345|2024-05-15|350218|2", Browser.Sql(
                "SELECT serial_no || '|' || section_id || '|' || CAST(income_tax AS INTEGER) || '|' || bank_challan_no || '|' || paid_date || '|' || bank_id || '|' || mode_of_payment FROM challan"));
            Assert.Equal("Showing 1-1 of 1 [Page 1 of 1]", page.Text("lblGridStatus"));

            // Click returns the page, so calls chain; Save after Edit changes the one row in
            // place, keeping the count at 1 and writing a single CHADETAILUPD audit row.
            page.Click("btnEdit").Click("btnSave", "txtIncomeTax", "2000", "txtTotalAmount", "2000");

            Assert.Equal("1|2000|1", Browser.Sql("SELECT serial_no || '|' || CAST(income_tax AS INTEGER) || '|' || COUNT(*) FROM challan"));
            // Column 12 of a grid row holds the income tax.
            Assert.Equal("2000", page.Rows()[0][12]);
            Assert.Equal("CHADETAILUPD:Challan Detail Changed, Serial No:1,Form Id:2,Quarter:1", Browser.Sql("SELECT code || ':' || remarks FROM data_audit"));

            page.Click("btnEdit");
            // Removing the row behind the open edit makes the update find nothing, which the page
            // reports as a failure rather than inserting the row again.
            Browser.Sql("DELETE FROM challan");
            page.Click("btnSave");
            Assert.True(page.Alerted("Updating/Saving failed"));
            Assert.Equal("0", Browser.Sql("SELECT COUNT(*) FROM challan"));
        }

        [Fact]
        public void EditShowsTheChosenChallan()
        {
            var page = new Browser(Challans(1, 2, 1000, "2024-05-15", 2, 3, 700, "2024-06-01"), Form26).Open();

            Assert.Equal(2, page.Rows().Count);
            // ctl02 addresses the second repeater row, here serial 2; ctl01 is the first.
            page.Click("rptrChallan$ctl02$btnEdit");

            Assert.Equal("2", page.Text("txtChallanSerialNo"));
            Assert.Equal("700", page.Text("txtIncomeTax"));
            Assert.Equal("94J - Professional fees", page.Selected("cmbNatureOfPayment"));
            Assert.Equal("Electronic (SBT)", page.Selected("cmbModeOfPayment"));
            Assert.Equal("200", page.Text("txtBankChallanNo"));
            // The stored 2024-06-01 is shown as dd/MM/yyyy.
            Assert.Equal("01/06/2024", page.Text("dateeditPaidDate"));
            Assert.Equal("0350218", page.Text("txtBankCode"));

            // A second browser, with fin_year set to 2016 and a section 9 row, checks that editing
            // still loads a row from that year.
            page = new Browser(Challans(1, 9, 400, "2016-05-15") + "UPDATE users SET fin_year = 2016;").Grant(2016, Form26).Open().Click("btnEdit");
            Assert.Equal(200, page.Status);
            Assert.Equal("400", page.Text("txtIncomeTax"));
        }

        [Fact]
        public void DeleteRemovesTheChallanAndTheConfirmedDeleteRemovesAnAutoGeneratedOne()
        {
            var page = new Browser(Challans(1, 2, 1000, "2024-05-15", 2, 2, 500, "2024-05-16") + "UPDATE challan SET is_auto_generated = 1 WHERE serial_no = 2;"
                + "UPDATE users SET is_super_admin = 1;", Form26).Open();

            // Serial 1 is deleted straight away, and its CHADEL remarks carry serial, amount, date
            // and bank code.
            page.Click("rptrChallan$ctl01$btnDelete");

            Assert.Equal("2", Browser.Sql("SELECT group_concat(serial_no) FROM challan"));
            Assert.Equal("CHADEL:Challan Record Deleted. 1-1000-15/05/2024-0350218.Form Id:2,Quarter:1", Browser.Sql("SELECT code || ':' || remarks FROM data_audit"));
            Assert.Equal("Showing 1-1 of 1 [Page 1 of 1]", page.Text("lblGridStatus"));

            page.Click("rptrChallan$ctl01$btnDelete");
            Assert.Contains("ConfirmDelete();", page.Html);
            Assert.Equal("1", Browser.Sql("SELECT COUNT(*) FROM challan"));

            page.PostBack("Delete");

            Assert.Equal("0", Browser.Sql("SELECT COUNT(*) FROM challan"));
            // An empty list reports 0-0 of 0 and Page 0 of 0.
            Assert.Equal("Showing 0-0 of 0 [Page 0 of 0]", page.Text("lblGridStatus"));
        }

        [Fact]
        public void SearchFiltersTheListAndClearAndCloseShowAllAgain()
        {
            var page = new Browser(Challans(1, 2, 1000, "2024-05-15", 2, 3, 5000, "2024-05-20", 3, 2, 9000, "2024-06-20"), Form26).Open();

            // Income tax 2000 to 9500 with section 2 leaves only serial 3 (9000); serial 2 has
            // 5000 but section 3.
            page.Click("btnSearch", "txtSrchITAmtFrm", "2000", "txtSrchITAmtTo", "9500", "ddlSrchNatureofPayment", "2");
            Assert.Equal("Showing 1-1 of 1 [Page 1 of 1]", page.Text("lblGridStatus"));
            // Column 2 of a grid row holds the serial number.
            Assert.Equal("3", page.Rows().Single()[2]);

            page.Click("btnClear");
            Assert.Equal("Showing 1-3 of 3 [Page 1 of 1]", page.Text("lblGridStatus"));
            Assert.Equal("", page.Text("txtSrchITAmtFrm"));

            // A date range from 16/05/2024 drops serial 1, paid on 15 May.
            page.Click("btnSearch", "txtSrchChallandateFrm", "16/05/2024", "txtSrchChallandateTo", "30/06/2024");
            Assert.Equal(new[] { "2", "3" }, page.Rows().Select(row => row[2]));

            page.Click("btnClose");
            Assert.Equal(3, page.Rows().Count);
            // Close clears the search flag as well as the filter.
            Assert.Equal("0", page.Text("hdnIsSearchActive"));
        }

        [Fact]
        public void PagingMovesThroughTheList()
        {
            // 23 rows at ten a page make three pages, and Previous starts disabled on the first.
            var page = new Browser(ManyChallans(23), Form26).Open();
            Assert.Equal("Showing 1-10 of 23 [Page 1 of 3]", page.Text("lblGridStatus"));
            Assert.False(page.IsEnabled("btnPrevious"));

            page.Click("btnNext");
            Assert.Equal("Showing 11-20 of 23 [Page 2 of 3]", page.Text("lblGridStatus"));
            Assert.Equal("11", page.Rows()[0][2]);

            page.Click("btnLast");
            Assert.Equal("Showing 21-23 of 23 [Page 3 of 3]", page.Text("lblGridStatus"));
            Assert.False(page.IsEnabled("btnNext"));

            page.Click("btnPrevious");
            Assert.Equal("Showing 11-20 of 23 [Page 2 of 3]", page.Text("lblGridStatus"));

            page.Click("btnFirst");
            Assert.Equal("Showing 1-10 of 23 [Page 1 of 3]", page.Text("lblGridStatus"));

            page.Click("cmbGoTo", "cmbGoTo", "20");
            // A page size of 20 gives two pages and returns to page 1.
            Assert.Equal("Showing 1-20 of 23 [Page 1 of 2]", page.Text("lblGridStatus"));

            page.Click("txtGoToPage", "txtGoToPage", "9");
            // Asking for page 9 of 2 lands on the last page, rows 21-23.
            Assert.Equal("Showing 21-23 of 23 [Page 2 of 2]", page.Text("lblGridStatus"));
            Assert.Equal(3, page.Rows().Count);
        }
    }
}
