/*
 * Runs the whole program against the in-memory ERP server, which is started once on a background
 * thread. Each run gets a fresh folder with a generated mailbox and settings file, and the entry
 * point is called with the console captured. The tests read back what the server stored and check
 * the orders, their links and files; the last test drives CreateSalesOrder directly.
 */
using System.Net.Sockets;
using System.Reflection;
using Acumatica.Default_20_200_001.Model;
using brasatia.AClasses;
using brasatia.FClasses;
using brasatia.PClasses;
using Newtonsoft.Json.Linq;
using Xunit;

namespace brasatia.Tests
{
    public class AcumaticaTests
    {
        const string ErpUrl = "http://127.0.0.1:5081";

        // The ERP stand-in, started once for the test run
        static AcumaticaTests()
        {
            // Calling the server assembly's entry point with --urls makes it listen on this port
            // instead of its default, and IsBackground lets the test process end while app.Run
            // blocks that thread.
            var server = Assembly.Load("AcumaticaServer").EntryPoint;
            new Thread(() => server.Invoke(null, new object[] { new[] { "--urls", ErpUrl } })) { IsBackground = true }.Start();
            // Polls up to 100 times, 100 ms apart, about ten seconds, until the port accepts a
            // connection; if it never does, the first request fails.
            for (var i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", 5081).Dispose(); break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        // Runs the program on a mailbox made in a new folder, and gives what it printed
        private static string RunProgram(params (string Name, byte[] Content)[] attachments)
        {
            var folder = TestFiles.NewFolder();
            for (var i = 0; i < attachments.Length; i++)
                TestFiles.WriteMail(Path.Combine(folder, "mailbox", "Inbox", $"{i}.eml"), "Example Customer Corp: PO", attachments[i]);
            File.WriteAllText(Path.Combine(folder, "settings.json"), new JObject
            {
                ["Email"] = new JObject { ["Username"] = "orders", ["Password"] = "password", ["Mailbox"] = 0, ["Url"] = "mailbox", ["Filter"] = "Example Customer Corp:" },
                ["Acumatica"] = new JObject { ["Url"] = ErpUrl, ["Username"] = "admin", ["Password"] = "password", ["Tenant"] = "Company" }
            }.ToString());
            // Clears these folders under the program's folder, left by earlier runs, so the file
            // checks see only this run's output.
            foreach (var name in new[] { "attachments", "successes" })
                if (Directory.Exists(Path.Combine(FileActions.ExecFile, name)))
                    Directory.Delete(Path.Combine(FileActions.ExecFile, name), true);

            var output = new StringWriter();
            var console = Console.Out;
            Directory.SetCurrentDirectory(folder);
            Console.SetOut(output);
            try
            {
                typeof(JSONActions).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private static JArray Stored(string path)
        {
            // Each read logs in and out with its own session; the stub's GET lists every stored
            // record of the entity, from all tests.
            using (var rs = new RestService(ErpUrl, "admin", "password", "Company", "en_US"))
                return JArray.Parse(rs.Send(HttpMethod.Get, path, null));
        }

        private static JObject SalesOrderOf(string customerOrder)
        {
            // Single throws unless exactly one stored order has this customer order number, so the
            // tests keep their numbers distinct.
            return Stored("entity/Default/20.200.001/SalesOrder").Children<JObject>().Single(x => (string)x["CustomerOrder"]["value"] == customerOrder);
        }

        [Fact]
        public void TheProgramMakesReleasesLinksAndAttachesTheOrders()
        {
            var pdf = TestFiles.MakePdf(TestFiles.PoLines);
            RunProgram(("po.pdf", pdf), ("notes.txt", new byte[] { 1 }));

            var salesOrder = SalesOrderOf("P-48213");
            var nbr = (string)salesOrder["OrderNbr"]["value"];
            var productionOrders = Stored("entity/MANUFACTURING/21.200.001/ProductionOrder").Children<JObject>()
                .Where(x => (string)x["SOOrderNbr"]["value"] == nbr).ToList();
            Assert.Equal(2, productionOrders.Count);
            foreach (var line in salesOrder["Details"])
            {
                Assert.True((bool)line["custom"]["Transactions"]["AMProdCreate"]["value"]);
                var productionOrder = productionOrders.Single(x => (string)x["ProductionNbr"]["value"] == (string)line["custom"]["Transactions"]["AMProdOrdID"]["value"]);
                Assert.Equal((int)line["LineNbr"]["value"], (int)productionOrder["SOLineNbr"]["value"]);
                Assert.Equal("RO", (string)productionOrder["OrderType"]["value"]);
                Assert.Equal("Released", (string)productionOrder["Status"]["value"]);
            }
            // Only the PDF reaches the ERP, renamed in upper case with its number: po.pdf in the
            // first mail becomes PO1.PDF.
            Assert.Equal("PO1.PDF", (string)salesOrder["files"].Single()["name"]);
            Assert.Equal(pdf, (byte[])salesOrder["files"].Single()["content"]);
            Assert.Equal(pdf, File.ReadAllBytes(Path.Combine(FileActions.Successes, "PO1.PDF")));
        }

        [Fact]
        public void AnUnreadablePurchaseOrderIsSkippedAndTheOthersAreMade()
        {
            var pdf = TestFiles.MakePdf(TestFiles.PoLines.Select(x => x.Replace("P-48213", "P-50001")));
            var last = TestFiles.MakePdf(TestFiles.PoLines.Select(x => x.Replace("P-48213", "P-50002")));
            var output = RunProgram(("po.pdf", pdf), ("broken.pdf", new byte[] { 1, 2, 3 }), ("last.pdf", last));

            // The unreadable attachment was saved as BROKEN2.PDF; reading it again reproduces the
            // error, whose message the program printed before going on.
            var error = Assert.ThrowsAny<Exception>(() => PDFHelper.PDFLinesToText(Path.Combine(FileActions.Attachments, "BROKEN2.PDF")));
            Assert.Contains(error.Message, output);
            var salesOrder = SalesOrderOf("P-50001");
            Assert.Equal("PO1.PDF", (string)salesOrder["files"].Single()["name"]);
            Assert.NotNull(salesOrder["Details"][0]["custom"]["Transactions"]["AMProdOrdID"]);
            Assert.Equal("LAST3.PDF", (string)SalesOrderOf("P-50002")["files"].Single()["name"]);
        }

        [Fact]
        public void ARefusedSalesOrderGoesToFailures()
        {
            // File.Delete does nothing when the file is absent, and deleting first makes the
            // existence check show this call wrote it.
            FileActions.MakeDirectories();
            File.Delete(Path.Combine(FileActions.Failures, "REFUSED1.PDF"));
            var config = AcumaticaREST.Config(ErpUrl, "admin", "password", "Company", null, null);
            // A number the server does not hold: the stub answers 404 with "Sales order SO999999
            // was not found.", which Send puts into the exception message.
            var salesOrder = new SalesOrder { OrderNbr = "SO999999" };

            var error = Assert.ThrowsAny<Exception>(() => AcumaticaREST.CreateSalesOrder(ref salesOrder, config, "REFUSED1.PDF", new byte[] { 1 }));

            AcumaticaREST.APILogout(ErpUrl, "admin", "password", "Company", null, null);
            Assert.Contains("Sales order SO999999 was not found", error.Message);
            Assert.True(File.Exists(Path.Combine(FileActions.Failures, "REFUSED1.PDF")));
        }
    }
}
