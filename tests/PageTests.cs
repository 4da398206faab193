using Xunit;

namespace ChallanTests
{
    public class PageTests
    {
        [Fact]
        public void OpeningThePageFillsItsLists()
        {
            var page = new Browser("", "Form26Q").Open();
            System.IO.File.WriteAllText("/tmp/page.html", page.Html);
            Assert.Equal(200, page.Status);
            Assert.Contains("94C - Contractors", page.Options("cmbNatureOfPayment"));
        }
    }
}
