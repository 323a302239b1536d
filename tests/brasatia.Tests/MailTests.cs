/*
 * Builds four mails and checks that only those whose subject starts with the filter, case ignored,
 * give their PDF attachments, upper-cased and numbered as taken, with the sender's address.
 */
using brasatia.EClasses;
using Independentsoft.Exchange;
using Xunit;

namespace brasatia.Tests
{
    public class MailTests
    {
        [Fact]
        public void GetsThePdfsOfMatchingMailOnly()
        {
            var mailbox = TestFiles.NewFolder();
            byte[] first = { 1, 2, 3 }, second = { 4, 5 };
            TestFiles.WriteMail(Path.Combine(mailbox, "Inbox", "1.eml"), "Example Customer Corp: PO 1", ("po.pdf", first), ("terms.txt", new byte[] { 6 }));
            TestFiles.WriteMail(Path.Combine(mailbox, "Inbox", "2.eml"), "EXAMPLE CUSTOMER CORP: PO 2", ("Order.PDF", second));
            TestFiles.WriteMail(Path.Combine(mailbox, "Inbox", "3.eml"), "Re: Example Customer Corp: PO 1", ("po.pdf", first));
            TestFiles.WriteMail(Path.Combine(mailbox, "Inbox", "4.eml"), "Example Customer Corp: PO 4", ("../../po.pdf", second));

            var pos = new Ex365("orders", "password", mailbox, StandardFolder.Inbox).GetPOs("Example Customer Corp:");

            // 1.eml gives PO1.PDF, 2.eml gives ORDER2.PDF, 3.eml fails the prefix, and the
            // ../../po.pdf of 4.eml comes back as PO3.PDF.
            Assert.Equal(new[] { "PO1.PDF", "ORDER2.PDF", "PO3.PDF" }, pos.Select(x => x.FileName));
            Assert.Equal(first, pos[0].Content);
            Assert.Equal(second, pos[1].Content);
            Assert.All(pos, x => Assert.Equal("purchasing@customer.example", x.Sender));
        }
    }
}
