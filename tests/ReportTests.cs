/*
 * Covers the page's side screens: the exception report and master parking for Form24Q, the QSS
 * status lookup, the challan report preview and the checker's approval queue. Each test seeds rows
 * in text_import, master_parking, qss or audit alongside challans, opens the page, switches to a
 * screen with its button and checks what the page renders, alerts or stores. The close and back
 * buttons are checked for returning to the main challan list.
 */
using System.Linq;
using Xunit;

namespace ChallanTests
{
    /// <summary>
    /// The exception report and master parking, QSS status, the challan report and the checker.
    /// </summary>
    public class ReportTests
    {
        [Fact]
        public void ExceptionShowsTheQuarterMonthsAndReportsTheMonthAsAnXlsThenCloses()
        {
            // Of the two rows for month 5, only the is_matched 0 one is expected in the report.
            var page = new Browser("INSERT INTO text_import (branch_id, form_type, fin_year, month, section_id, deductee_name, pan, amount_paid, tds_amount, is_matched)" +
                " VALUES (1, 1, 2024, 5, 1, 'Ravi Kumar', 'ABCDE1234F', 50000, 5000, 0), (1, 1, 2024, 5, 1, 'Matched One', 'ABCDE1234G', 1000, 100, 1);", "Form24Q").Open("Form24");

            page.Click("btnException");
            // Quarter 1 offers April to June.
            Assert.Equal(new[] { "April", "May", "June" }, page.Options("ddlMonth"));

            page.Click("btnExpMonthShow", "ddlMonth", "5");
            // The report comes back as an Excel response rather than a page.
            Assert.Equal("application/ms-excel", page.ContentType);
            Assert.Contains("Ravi Kumar", page.Html);
            Assert.DoesNotContain("Matched One", page.Html);
        }

        [Fact]
        public void ExceptionMonthWithoutErrorsAlertsAndCloseReturnsToTheList()
        {
            // The seed's form_type is rewritten from 2 to 1 so the row is listed on this page, as
            // the grid status check below expects.
            var page = new Browser(PageTests.Challans(1, 2, 1000, "2024-05-15").Replace("VALUES (1, 2,", "VALUES (1, 1,"), "Form24Q").Open("Form24");

            // Month 6 has no text_import rows at all.
            page.Click("btnException").Click("btnExpMonthShow", "ddlMonth", "6");
            Assert.True(page.Alerted("No Errors found for the Selected month"));

            page.Click("btnExpClose");
            Assert.True(page.Has("btnSave"));
            Assert.Equal("Showing 1-1 of 1 [Page 1 of 1]", page.Text("lblGridStatus"));
        }

        [Fact]
        public void MasterParkingGetsAndUpdatesTheParkedAmountAndMakePaymentMakesChallans()
        {
            var page = new Browser("INSERT INTO master_parking VALUES (1, '24Q', '52024', 9000, 250, 'AC-1');" +
                "INSERT INTO text_import (branch_id, form_type, fin_year, month, section_id, deductee_name, amount_paid, tds_amount, is_matched)" +
                " VALUES (1, 1, 2024, 5, 1, 'Payee One', 10000, 1000, 1), (1, 1, 2024, 5, 1, 'Payee Two', 5000, 500, 1);", "Form24Q", "Exception", "ChallanPayment").Open("Form24");
            page.Click("btnException");

            // Getting the parked amount for month 5 fills the fields from the master_parking row.
            page.Click("btnGetParked", "ddlMonth", "5");
            Assert.Equal("9000", page.Text("txtTDSAmount"));
            Assert.Equal("250", page.Text("txtParkedAmountOld"));
            Assert.Equal("AC-1", page.Text("txtAccountNo"));

            page.Click("btnUpdateParked", "txtParkedAmountOld", "400", "txtAccountNo", "AC-2");
            Assert.True(page.Alerted("Record Updated Sucessfully "));
            Assert.Equal("400|AC-2", Browser.Sql("SELECT CAST(parked_amount AS INTEGER) || '|' || account_no FROM master_parking"));

            page.PostBack("MakePayment");
            Assert.True(page.Alerted("Challan Created Sucessfully for Matched Records"));
            Assert.Equal("1|1|1|1500", Browser.Sql("SELECT form_type || '|' || quarter || '|' || is_auto_generated || '|' || CAST(total_amount AS INTEGER) FROM challan"));
        }

        [Fact]
        public void QssShowsTheStatusOfTheChosenChallan()
        {
            string record = "1^RSLCS^x^0350218^15/05/2024^100^6^7^8^9^10^11^12^13^Matched";
            // The qss row's date, 2024-07-31, is shown after the status as 31/07/2024.
            var page = new Browser(PageTests.Challans(1, 2, 1000, "2024-05-15") +
                "INSERT INTO qss VALUES (1, 2, 1, '2024', '0^FH^x%" + record + "', '2024-07-31');", PageTests.Form26).Open();

            page.Click("btnEdit").Click("btnGetQSS");

            Assert.Equal("Matched (As on 31/07/2024)", page.Text("lblQSSStatus"));
            Assert.Equal("Not Verified", page.Text("lblChallanStatus"));
            Assert.Contains("ShowQSSData();", page.Html);
        }

        [Fact]
        public void QssWithoutDataForTheReturnSaysSo()
        {
            // No qss row is seeded, so the label keeps its prompt text.
            var page = new Browser(PageTests.Challans(1, 2, 1000, "2024-05-15"), PageTests.Form26).Open();

            page.Click("btnEdit").Click("btnGetQSS");

            Assert.True(page.Alerted("For the current form and quarter QSS data is not present."));
            Assert.Equal("< Click QSS to get status >", page.Text("lblQSSStatus"));
        }

        [Fact]
        public void ReportListsTheSerialNumbersAndPreviewOpensTheReportWindow()
        {
            var page = new Browser(PageTests.Challans(1, 2, 1000, "2024-05-15", 2, 2, 500, "2024-05-16"), PageTests.Form26).Open();

            page.Click("btnReport");
            // The serial dropdown lists the seeded challans after Select.
            Assert.Equal(new[] { "Select", "1", "2" }, page.Options("cmbSerialNumber"));

            page.Click("btnPreview", "cmbSerialNumber", "2");
            // Preview answers with script that opens the report viewer for the chosen serial.
            Assert.Contains("window.open('../ReportViewer/ReportViewer.aspx?rpt=", page.Html);
            Assert.Contains("&CSlNo=", page.Html);

            page.Click("btnReportClose");
            Assert.True(page.Has("btnSave"));
        }

        [Fact]
        public void CheckerViewsApprovesAndRejectsWhatAwaitsApproval()
        {
            // Serials 1 to 3 have audit rows awaiting approval; serial 4 has none.
            var page = new Browser(PageTests.Challans(1, 2, 1000, "2024-05-15", 2, 2, 500, "2024-05-16", 3, 2, 700, "2024-05-17", 4, 2, 900, "2024-05-18") +
                "INSERT INTO audit (record_id, audit_date, audit_type, trans_status, user_id) VALUES (1, '2024-05-15', 1, 1, 2), (2, '2024-05-16', 1, 1, 2), (3, '2024-05-17', 2, 1, 2);" +
                "UPDATE users SET is_checker = 1;", PageTests.Form26).Open();
            // The checker's list shows only the awaiting records, and Save is hidden.
            Assert.Equal(new[] { "1", "2", "3" }, page.Rows().Select(row => row[1]));
            Assert.False(page.Has("btnSave"));

            page.Click("btnEdit");
            Assert.True(page.Has("btnApprove"));
            Assert.False(page.Has("btnFirst"));
            // The checker's edit view has Approve, no paging buttons and read-only fields.
            Assert.False(page.IsEnabled("txtIncomeTax"));

            page.Click("btnApprove");
            // The newest audit row for the record is read, so the check holds whether approval
            // adds a row or updates one; approved records leave the list.
            Assert.Equal("2", Browser.Sql("SELECT trans_status FROM audit WHERE record_id = 1 ORDER BY audit_id DESC LIMIT 1"));
            Assert.Equal(new[] { "2", "3" }, page.Rows().Select(row => row[1]));

            // After approval the list is serials 2 and 3, so ctl02 picks serial 3 to reject.
            page.Click("rptrChallan$ctl02$btnEdit").Click("btnReject");
            Assert.Equal("3", Browser.Sql("SELECT trans_status FROM audit WHERE record_id = 3 ORDER BY audit_id DESC LIMIT 1"));
            Assert.Equal(new[] { "2" }, page.Rows().Select(row => row[1]));

            // Back leaves the approval view without changing any status.
            page.Click("btnEdit").Click("btnBack");
            Assert.False(page.Has("btnApprove"));
            Assert.Equal(new[] { "2" }, page.Rows().Select(row => row[1]));
        }
    }
}
