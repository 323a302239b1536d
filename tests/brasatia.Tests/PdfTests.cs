/*
 * Writes generated PDFs into fresh folders, reads them back into text lines, and checks the sales
 * order built from those lines field by field. The other tests vary the worked example and feed a
 * file that is not a PDF.
 */
using brasatia.PClasses;
using Xunit;

namespace brasatia.Tests
{
    public class PdfTests
    {
        private static string WritePdf(IEnumerable<string> lines)
        {
            var path = Path.Combine(TestFiles.NewFolder(), "PO.PDF");
            File.WriteAllBytes(path, TestFiles.MakePdf(lines));
            return path;
        }

        [Fact]
        public void ReadsThePurchaseOrderIntoASalesOrder()
        {
            var lines = PDFHelper.PDFLinesToText(WritePdf(TestFiles.PoLines));
            // The city line comes back as one list entry exactly as drawn, double space included.
            Assert.Contains("SPRINGFIELD, IL  62701", lines);

            var order = PDFHelper.PDFBuildSalesOrder(lines);

            Assert.Equal("P-48213", order.CustomerOrder.Value);
            Assert.Equal(new DateTime(2026, 11, 20), order.Date.Value);
            Assert.Equal(new DateTime(2026, 12, 31), order.RequestedOn.Value);
            Assert.Equal("217-555-0199", order.ShipToContact.Phone1.Value);
            var address = order.ShipToAddress;
            Assert.Equal(new[] { "WAREHOUSE 12", "55 MAPLE ST", "SPRINGFIELD", "IL", "62701", "US" },
                new[] { address.AddressLine1.Value, address.AddressLine2.Value, address.City.Value, address.State.Value, address.PostalCode.Value, address.Country.Value });
            Assert.StartsWith("<200# USE UPS", order.Note.Value);
            Assert.Equal(new[] { "1 12 WIDGET-100", "2 5 BRACKET-7" },
                order.Details.Select(x => $"{x.LineNbr.Value} {x.OrderQty.Value} {x.InventoryID.Value}"));
        }

        [Fact]
        public void ReadsAThreeLineCanadianAddressAndMovesTheRequestOffTheWeekend()
        {
            // The order date becomes 01/10/2027, and the city line gets a leading postal code and
            // the province ON, with a postal code that contains a space.
            var lines = TestFiles.PoLines.Select(x => x.Replace("11/20/2026", "01/10/2027").Replace("SPRINGFIELD, IL  62701", "K1A 0B1 OTTAWA, ON  K1A 0B1")).ToList();
            // An extra line goes above 55 MAPLE ST; both are expected in AddressLine2, joined with
            // CRLF, with WAREHOUSE 12 still first.
            lines.Insert(lines.IndexOf("55 MAPLE ST"), "ATTN RECEIVING");

            var order = PDFHelper.PDFBuildSalesOrder(PDFHelper.PDFLinesToText(WritePdf(lines)));

            Assert.Equal(new DateTime(2027, 1, 29), order.RequestedOn.Value);
            Assert.Equal("WAREHOUSE 12", order.ShipToAddress.AddressLine1.Value);
            Assert.Equal("ATTN RECEIVING\r\n55 MAPLE ST", order.ShipToAddress.AddressLine2.Value);
            Assert.Equal("K1A 0B1", order.ShipToAddress.PostalCode.Value);
            Assert.Equal("CA", order.ShipToAddress.Country.Value);
            Assert.Equal(2, order.Details.Count);
        }

        [Fact]
        public void AFileThatIsNotAPdfCannotBeRead()
        {
            var path = Path.Combine(TestFiles.NewFolder(), "NOTE.PDF");
            File.WriteAllText(path, "not a purchase order");

            Assert.ThrowsAny<Exception>(() => PDFHelper.PDFLinesToText(path));
        }
    }
}
