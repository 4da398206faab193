/*
 * Checks challan CIN verification against a local ChallanVerifyServer. Open writes a data file of
 * customer and challan lines to a temp file, starts the server on port 18091 with it, opens the
 * page with one saved challan, points Site.Runner's proxy at the server and clicks Edit, so
 * btnPANStatus has a saved challan to verify. The server is stopped in finally, or before any
 * click to see the connection failure message.
 */
using System.IO;
using Xunit;

namespace ChallanTests
{
    /// <summary>
    /// Verifying a challan's CIN with the verification server replacement, reached as the proxy.
    /// </summary>
    public class VerificationTests
    {
        private static Browser Open(out ChallanVerifyServer server)
        {
            string data = Path.GetTempFileName();
            // The two CHALLAN lines differ in their second number (100 and 300) and in later
            // fields, so bank challan numbers 100 and 300 match different lines.
            File.WriteAllText(data, "CUSTOMER|CUST0001\nCHALLAN|MUMA12345B|2024|0350218|150524|100|1000.00|00077|20240516|0021|200|94C\nCHALLAN|MUMA12345B|2024|0350218|150524|300|1000.00|00078|20240516|0021|200|94Z\n");
            server = new ChallanVerifyServer(18091, data);
            server.Start();
            var page = new Browser(PageTests.Challans(1, 2, 1000, "2024-05-15"), PageTests.Form26, "ChallanVerificationStatus").Open();
            // The proxy is set after the page opens and before any verification click.
            Site.Runner.SetProxy("http://127.0.0.1:18091");
            return page.Click("btnEdit");
        }

        [Fact]
        public void VerifyingShowsWhatTheServerFoundAndStoresTheStatus()
        {
            ChallanVerifyServer server;
            var page = Open(out server);
            try
            {
                page.Click("btnPANStatus");
                Assert.Equal("Valid Challan Information [BSR Code, Challan No.,Date and Amount]", page.Text("lblVerStatus"));
                Assert.Contains("style=\"color:Green;\"", page.Html);
                Assert.Equal("0350218|15/05/2024|00077|16/05/2024|0021|Non-Company Deductees|200|194C|Payment to contractors and sub-contractors",
                    string.Join("|", page.Text("lblVerBSRCode"), page.Text("lblVerChallanDate"), page.Text("lblVerSerNo"), page.Text("lblVerOltasDate"), page.Text("lblVerMajorCode"),
                        page.Text("lblVerMajorCodeDesc"), page.Text("lblVerMinorCode"), page.Text("lblVerSection"), page.Text("lblVerSectionName")));
                Assert.Equal("CIN is valid", Browser.Sql("SELECT cin_status FROM challan"));

                // An amount of 1200 against the server's 1000 still finds the CIN but marks the
                // amount wrong.
                page.Click("btnPANStatus", "txtTotalAmount", "1200");
                Assert.Equal("Invalid Amount.  However CIN is valid [Check the Total Challan Amount]", page.Text("lblVerStatus"));
                Assert.Equal("CIN is valid, but Total Amount is wrong", Browser.Sql("SELECT cin_status FROM challan"));

                page.Click("btnPANStatus", "txtTotalAmount", "1000", "txtBankChallanNo", "300");
                Assert.Equal("Valid Challan Information [BSR Code, Challan No.,Date and Amount]", page.Text("lblVerStatus"));
                // Bank challan number 300 matches the second line, whose section label is expected
                // empty.
                Assert.Equal("", page.Text("lblVerSection"));

                // 999 matches no line, so every detail label falls back to No Data.
                page.Click("btnPANStatus", "txtBankChallanNo", "999");
                Assert.Equal("Given CIN is invalid [Check BSR Code, Challan No. and/or Date]", page.Text("lblVerStatus"));
                Assert.Equal("No Data", page.Text("lblVerBSRCode"));
                Assert.Equal("CIN is invalid", Browser.Sql("SELECT cin_status FROM challan"));

                // After New there is no saved challan to verify.
                page.Click("btnNew").Click("btnPANStatus");
                Assert.True(page.Alerted("Select a saved challan."));
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void VerifyingWithTheServerStoppedSaysTheConnectionWasNotFound()
        {
            ChallanVerifyServer server;
            var page = Open(out server);
            // Stopping the server before the click makes the request fail.
            server.Stop();

            page.Click("btnPANStatus");

            // The doubled backslash keeps a literal \n, as the page writes it into its alert
            // script.
            Assert.True(page.Alerted("Either Internet connection is not found/is slow or server is not responding.\\nPlease try again later."));
            // A failed request leaves cin_status unwritten.
            Assert.Equal("", Browser.Sql("SELECT cin_status FROM challan"));
        }
    }
}
