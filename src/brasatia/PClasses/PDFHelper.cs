/*
 * Turns the text of one customer purchase-order PDF into an ERP sales order. PDFLinesToText
 * extracts each page's text with iTextSharp and splits it into lines. PDFBuildSalesOrder trims
 * those lines, deletes known header and boilerplate lines, then reads the rest by position: the
 * first line is the customer order number, the second the order date, then the phone, ship-to
 * address and item rows. The private helpers share one line list and each removes what it used, so
 * later steps depend on earlier ones having stripped the lines above them.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using Acumatica.Default_20_200_001.Model;
using System.Text.RegularExpressions;
using Acumatica.RESTClient.Model;

namespace brasatia.PClasses
{
    public class PDFHelper
    {
        /// <summary>
        /// Fixed shipping and billing instructions copied into the Note of every order built here.
        /// </summary>
        static string _note = $"<200# USE UPS 3RD PARTY ACCT# <ACCOUNT>>\n200# USE LTL ROUTING GUIDE- - - - - - - -555-010-0000\nhttp://routing.example/R0000/\nBill to: Example Customer Corp\nC/O FREIGHT AGENT\nPO BOX 00000\nAGENTVILLE, NC 00000\nEMAIL FREIGHT@CUSTOMER.EXAMPLE";

        /// <summary>
        /// Removes only the first line that contains the text, ignoring case; without a match the
        /// list is unchanged. Mutates and returns the same list.
        /// </summary>
        private static List<string> RemoveLine(List<string> list, string contains)
        {
            var line = list.Find(x => x.ToUpper().Contains(contains.ToUpper()));
            if (line != null)
                list.Remove(line);

            return list;
        }

        /// <summary>
        /// Drops the first line containing PHONE:, then the first line containing FAX, plus the
        /// next line when it matches a phone pattern. A FAX line must not be the last line, since
        /// the line after it is read unconditionally.
        /// </summary>
        private static List<string> RemovePhoneAndFax(List<string> list)
        {
            var line = list.Find(x => x.ToUpper().Contains("PHONE:"));
            if (line != null)
                list.Remove(line);

            line = list.Find(x => x.ToUpper().Contains("FAX"));

            if (line != null)
            {
                var index = list.FindIndex(x => x == line);
                var phoneNumberRegex = new Regex("\\(?\\d{3}\\)?-? *\\d{3}-? *-?\\d{4}");
                var line2 = list[index + 1];
                if (phoneNumberRegex.IsMatch(line2))
                {
                    list.Remove(line);
                    list.Remove(line2);
                }
                else
                    list.Remove(line);
            }

            return list;
        }

        /// <summary>
        /// Finds the first line ending in two spaces and a ZIP or ZIP+4, or starting with a
        /// Canadian postal code, and reads the ship-to address from the lines directly above it. A
        /// matching line is required, because the postal code is read afterwards without a null
        /// check.
        /// </summary>
        private static SalesOrder CityStateZip(ref List<string> lines, SalesOrder order)
        {
            var previousIndex = 0;
            var deleteIndex = 2;
            var regex = new Regex(@"^.*(\s\s\d{5}(-\d{4})?$)|(^[ABCEGHJKLMNPRSTVXY]{1}\d{1}[A-Z]{1} *\d{1}[A-Z]{1}\d{1}).*$", RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

            foreach (var line in lines)
            {
                if (regex.IsMatch(line))
                {
                    previousIndex = lines.FindIndex(x => x == line);

                    // A parsable date four lines up means a three-line street block: line -3
                    // becomes AddressLine1 and lines -2 and -1 are joined with CRLF into
                    // AddressLine2. Otherwise only the two lines above are used.
                    if (DateTime.TryParse(lines[previousIndex - 4], out DateTime dt))
                    {
                        deleteIndex = 3;
                        order.ShipToAddress = new Address();
                        order.ShipToAddress.AddressLine1 = lines[previousIndex - 3].Trim();
                        order.ShipToAddress.AddressLine2 = $"{lines[previousIndex - 2].Trim()}\r\n{lines[previousIndex - 1].Trim()}";

                        // City is the text before the first comma. The double space before the
                        // code becomes a pipe so state and code split apart: 'SPRINGFIELD, IL
                        // 62701' gives SPRINGFIELD, IL and 62701.
                        var values = line.Split(",");
                        order.ShipToAddress.City = values[0].Trim();
                        values[1] = values[1].Replace("  ", "|");
                        var values2 = values[1].Trim().Split('|');
                        order.ShipToAddress.State = values2[0].Trim();
                        order.ShipToAddress.PostalCode = values2[1].Trim();
                        break;
                    }
                    else
                    {
                        order.ShipToAddress = new Address();
                        order.ShipToAddress.AddressLine1 = lines[previousIndex - 2].Trim();
                        order.ShipToAddress.AddressLine2 = lines[previousIndex - 1].Trim();

                        var values = line.Split(",");
                        order.ShipToAddress.City = values[0].Trim();
                        values[1] = values[1].Replace("  ", "|");
                        var values2 = values[1].Trim().Split('|');
                        order.ShipToAddress.State = values2[0].Trim();
                        order.ShipToAddress.PostalCode = values2[1].Trim();
                        break;
                    }
                }
            }

            // Country is chosen from the code: all digits after removing the hyphen means US,
            // anything else CA. For example 62701-1234 gives US and K1A 0B1 gives CA.
            var number = order.ShipToAddress.PostalCode.Value;
            number = number.Replace("-", "");

            if (int.TryParse(number, out _))
                order.ShipToAddress.Country = "US";
            else
                order.ShipToAddress.Country = "CA";


            // Deletes the used lines from the city line back up to index 2, or 3 for the dated
            // layout. With the city at index 7 and deleteIndex 2, entries 7 down to 2 go.
            for (int i = previousIndex; i >= deleteIndex; i--)
            {
                lines.RemoveAt(i);
            }

            // Then drops every line up to and including the first one starting with Qty, so the
            // list begins with the item table when GetDetails reads it.
            var stringVal = lines.Find(x => x.Trim().StartsWith("Qty"));
            if (stringVal != null)
            {
                previousIndex = lines.IndexOf(stringVal);
                for (int i = previousIndex; i >= 0; i--)
                {
                    lines.RemoveAt(i);
                }
            }


            return order;
        }

        /// <summary>
        /// Treats a line as an item row when its first three characters parse as an integer.
        /// Whitespace runs become pipes, the first field is the quantity and the second the
        /// inventory ID, and line and row numbers count accepted rows from 1.
        /// </summary>
        private static SalesOrder GetDetails(SalesOrder order, ref List<string> lines)
        {
            order.Details = new List<SalesOrderDetail>();

            var rowCounter = 1;
            for (int i = 0; i < lines.Count; i++)
            {

                var trimmed = lines[i].Trim();
                // For example '12 ABC-100 WIDGET' gives '12', which parses, so the row yields
                // quantity 12 and item ABC-100.
                string quantity = trimmed.Substring(0, Math.Min(3, trimmed.Length)).Trim();

                if (int.TryParse(quantity, out _))
                {

                    // A row that throws while splitting or parsing is skipped by the empty catch,
                    // and rowCounter does not advance for it.
                    try
                    {

                        // Overwrites the list entry with its pipe-separated form, which the caller
                        // sees through the shared list.
                        lines[i] = Regex.Replace(lines[i], @"\s+", "|");
                        var data = lines[i].Split('|');

                        var detail = new SalesOrderDetail();
                        detail.OrderQty = int.Parse(data[0].Trim());
                        detail.InventoryID = data[1].Trim();
                        detail.LineNbr = rowCounter;
                        detail.RowNumber = rowCounter;

                        order.Details.Add(detail);
                        rowCounter++;
                    }
                    catch
                    {

                    }
                }
            }

            return order;
        }

        /// <summary>
        /// Scans lines in order, splitting each on single spaces, and stores the first token that
        /// contains a phone-like digit run as ShipToContact.Phone1. The pattern is unanchored, and
        /// the line holding the token is removed. Without a match the order is returned as it came.
        /// </summary>
        private static SalesOrder FindThePhoneNumber(ref List<string> list, SalesOrder order)
        {
            var success = false;

            // Phone Regex
            //(can be any of the following)
            //https://stackoverflow.com/questions/14882663/regular-expression-for-phone-format
            //(999-999-9999)
            //999-999-99999
            //9999999999
            //(999) 99999999
            //(999)-99999999
            //(999)99999999
            //999-99999999
            //999 99999999
            var regex = new Regex(@"\(?\d{3}\)?-? *\d{3}-? *-?\d{4}");

            foreach (var line in list)
            {
                var parts = line.Split(" ");
                foreach (var part in parts)
                {
                    var x = part.Trim();
                    if (regex.IsMatch(x))
                    {
                        order.ShipToContact = new DocContact();
                        order.ShipToContact.Phone1 = x;
                        success = true;
                        break;
                    }
                }

                // The line is removed only after leaving the inner loop, and the outer loop then
                // stops, so the list is not changed while its foreach continues.
                if (success)
                {
                    list.Remove(line);
                    break;
                }
            }

            return order;
        }

        /// <summary>
        /// Works on the caller's list, trimming entries in place, and fills the order in a fixed
        /// sequence: order number, dates, customer, phone, address, note, then details.
        /// </summary>
        public static SalesOrder PDFBuildSalesOrder(List<string> lines)
        {
            var order = new SalesOrder();

            for (int i = 0; i < lines.Count; i++)
            {
                lines[i] = lines[i].Trim();
            }

            // After these removals lines[0] is read as the customer order number and lines[1] as a
            // date, so any header line left in place would shift both.
            lines = RemoveLine(lines, "PURCHASE ORDER");
            lines = RemoveLine(lines, "179054");
            lines = RemoveLine(lines, "EXAMPLE VENDOR LLC");
            lines = RemoveLine(lines, "Purchase Order Number");
            lines = RemoveLine(lines, "100 EXAMPLE AVE"); // Change this for other customers that show up on the PO like they do now
            lines = RemoveLine(lines, "VENDORVILLE, PA  00000");  // Change this for other customers that show up on the PO like they do now
            lines = RemoveLine(lines, "ORDER DATE:");
            lines = RemoveLine(lines, "Phone ");
            lines = RemoveLine(lines, "ORDERED BY:");
            lines = RemoveLine(lines, "LOCATION #:");
            lines = RemoveLine(lines, "Fax ");
            lines = RemoveLine(lines, "ADDRESS");
            lines = RemoveLine(lines, "DO NOT SHIP TO");
            lines = RemoveLine(lines, "CUSTOMERTON, CT  00000");
            lines = RemoveLine(lines, "SEE BELOW");
            lines = RemoveLine(lines, "THE FOLLOWING MUST APPEAR");
            lines = RemoveLine(lines, "SHIPPING PAPERS");
            lines = RemovePhoneAndFax(lines);


            order.CustomerOrder = lines[0];

            // RequestedOn becomes the last weekday of the order month, or of the next month when
            // the order day is after the 15th. A Sunday month-end moves back two days and a
            // Saturday one day. For example, an order on the 20th whose next month ends on Sunday
            // the 31st gets the 29th of that month.
            DateTime dr = DateTime.Parse(lines[1].Trim());
            order.Date = DateTime.Parse(lines[1]);
            if (dr.Day > 15)
            {
                dr = dr.AddMonths(1);
                var day = DateTime.DaysInMonth(dr.Year, dr.Month);
                dr = new DateTime(dr.Year, dr.Month, day);
                if (dr.DayOfWeek == DayOfWeek.Sunday)
                    dr = new DateTime(dr.Year, dr.Month, dr.Day - 2);
                if (dr.DayOfWeek == DayOfWeek.Saturday)
                    dr = new DateTime(dr.Year, dr.Month, dr.Day - 1);
            }
            else
            {
                var day = DateTime.DaysInMonth(dr.Year, dr.Month);
                dr = new DateTime(dr.Year, dr.Month, day);
                if (dr.DayOfWeek == DayOfWeek.Sunday)
                    dr = new DateTime(dr.Year, dr.Month, dr.Day - 2);
                if (dr.DayOfWeek == DayOfWeek.Saturday)
                    dr = new DateTime(dr.Year, dr.Month, dr.Day - 1);
            }

            // Every order is assigned to this one fixed customer ID.
            order.CustomerID = "000000001433";
            order.RequestedOn = dr;
            // The return value is not used; the method edits the same order object and removes the
            // phone line from the list.
            FindThePhoneNumber(ref lines, order);
            order.ShipToAddressOverride = true;

            order = CityStateZip(ref lines, order);

            order.Note = _note;

            // Details are read last, once CityStateZip has removed everything above the item
            // table.
            order = GetDetails(order, ref lines);

            return order;
        }

        

        /// <summary>
        /// Extracts text page by page with a location-based strategy, which orders text by its
        /// position on the page, and splits each page on newlines. Lines from all pages are joined
        /// in page order, and a new strategy per page keeps one page's text out of the next.
        /// </summary>
        public static List<string> PDFLinesToText(string filePath)
        {
            var lines = new List<string>();
            using (PdfReader reader = new PdfReader(filePath))
            {
                //Loop through each page of the document
                for (var page = 1; page <= reader.NumberOfPages; page++)
                {
                    var strategy = new LocationTextExtractionStrategy();

                    string text = PdfTextExtractor.GetTextFromPage(reader, page, strategy);

                    lines.AddRange(text.Split("\n"));
                }
            }

            return lines;
        }
    }
}
