/*
 * Makes the test inputs: a one-page PDF drawn from text lines, an .eml file with named attachments
 * from a fixed sender, and a fresh temporary folder, plus the worked purchase order lines they
 * share.
 */
using MimeKit;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace brasatia.Tests
{
    public static class TestFiles
    {
        // The worked example of a purchase order, top to bottom; a tab starts another column
        public static readonly string[] PoLines =
        {
            "PURCHASE ORDER", "Purchase Order Number", "P-48213", "ORDER DATE:", "11/20/2026",
            "EXAMPLE VENDOR LLC", "100 EXAMPLE AVE", "VENDORVILLE, PA  00000", "Phone\t555-010-1000", "Fax\t555-010-1001",
            "ORDERED BY: J. SMITH", "LOCATION #: 0042", "WAREHOUSE 12", "55 MAPLE ST", "SPRINGFIELD, IL  62701", "217-555-0199",
            "Qty Item Description Price Amount", "12  WIDGET-100 Steel widget\t4.50\t54.00", "5  BRACKET-7 Wall bracket\t2.00\t10.00", "Total 64.00"
        };

        public static byte[] MakePdf(IEnumerable<string> lines)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            var page = builder.AddPage(612, 792);
            // Lines start 740 points up a 792-point page and step down 14 points, so the 20 lines
            // of PoLines end at 474; tab columns start at x 50, 200 and 350.
            var y = 740.0;
            foreach (var line in lines)
            {
                var columns = line.Split('\t');
                for (var i = 0; i < columns.Length; i++)
                    page.AddText(columns[i], 10, new PdfPoint(50 + 150 * i, y), font);
                y -= 14;
            }
            return builder.Build();
        }

        public static void WriteMail(string path, string subject, params (string Name, byte[] Content)[] attachments)
        {
            var message = new MimeMessage();
            message.From.Add(MailboxAddress.Parse("purchasing@customer.example"));
            message.Subject = subject;
            var body = new BodyBuilder { TextBody = "Our order is attached." };
            foreach (var attachment in attachments)
                body.Attachments.Add(attachment.Name, attachment.Content).ContentDisposition.FileName = attachment.Name;
            message.Body = body.ToMessageBody();
            // The folder is created first, so a new Inbox needs no setup.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            message.WriteTo(path);
        }

        public static string NewFolder()
        {
            // Each call makes a new uniquely named directory under the temp folder, prefixed
            // brasatia; nothing here deletes it.
            return Directory.CreateTempSubdirectory("brasatia").FullName;
        }
    }
}
