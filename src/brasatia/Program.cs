/*
 * Runs the import once. It reads settings.json, creates the working folders, downloads PDF
 * attachments from Exchange and saves them under attachments. For each PDF it builds a sales
 * order, creates it in Acumatica along with the PDF, and creates one production order per order
 * line. Attachments that received a sales order then go to ReleaseAndLinkProductionOrders, and the
 * API session is logged out in finally. A separate RestService session then uploads each PDF to
 * its sales order. Files are written before parsing because parsing reads them from FilePath.
 */
using brasatia.AClasses;
using brasatia.EClasses;
using brasatia.FClasses;
using Acumatica.RESTClient.Model;
using brasatia.PClasses;
using static brasatia.PClasses.PDFHelper;
using Acumatica.Default_20_200_001.Model;
using Independentsoft.Exchange;
using Acumatica.Manufacturing_21_200_001.Model;

namespace brasatia
{
    internal class Program
    {
        static void Main(string[] args)
        {
            // Get Settings
            var settings = JSONActions.ReadSettings("settings.json");

            // Create the necessary directories
            FileActions.MakeDirectories();

            // Create the email client
            Ex365 ex365 = new Ex365(settings.Email.Username, settings.Email.Password, settings.Email.Url, (StandardFolder)settings.Email.Mailbox);

            // Collection of Purchase Orders
            List<EmailAttachment> pos = ex365.GetPOs(settings.Email.Filter);

            // Collection of Sales Orders
            List<SalesOrder> salesOrders = new List<SalesOrder>();

			// Write PDFs to the Directory
			WritePOsToDirectory(pos);

            // An exception from login, order creation or release stops processing of all remaining
            // attachments, but finally still logs out.
            try
            {
                // Log Into the Acumatica API
                var config = AcumaticaREST.Config(settings.Acumatica.Url, settings.Acumatica.Username, settings.Acumatica.Password, settings.Acumatica.Tenant, null, null);

                // Convert and Create the Sales Orders
                foreach (EmailAttachment email in pos)
                {
                    // If reading the saved PDF throws, the message is recorded in the attachment's
                    // Errors with the date and time, and the attachment is skipped.
                    try
                    {
                        var lines = PDFLinesToText(email.FilePath);
                    } catch (Exception exc)
                    {
                        email.Errors.Add($"{DateTime.Now.ToShortDateString()} {DateTime.Now.ToShortTimeString()} {exc.Message}");
                        Console.WriteLine(exc.Message);
                        continue;
                    }

                    // The text is extracted again and parsed here; an exception from
                    // PDFBuildSalesOrder is not caught per attachment and reaches the outer catch.
                    email.SalesOrder = PDFHelper.PDFBuildSalesOrder(PDFHelper.PDFLinesToText(email.FilePath));
                    // Import the SO to Acumatica
                    var salesOrder = email.SalesOrder;

                    // Flag each line for production order creation
                    foreach (SalesOrderDetail detail in salesOrder.Details)
                    {
                        // Puts AMProdCreate set to true under the Transactions view; a new
                        // dictionary per detail replaces any Custom values the detail had.
                        var customFields = new Dictionary<string, CustomField>();
                        var prodCreate = new CustomBooleanField(true, "CustomBooleanField");
                        customFields.Add("AMProdCreate", prodCreate);
                        detail.Custom = new Dictionary<string, Dictionary<string, CustomField>>();
                        detail.Custom.Add("Transactions", customFields);
                    }

                    // Passed by ref so the created order's OrderNbr and ID come back; the file
                    // name and PDF bytes are passed along with it.
                    AcumaticaREST.CreateSalesOrder(ref salesOrder, config, email.FileName, email.Content);

                    // Store Data Back to Email Object for Later Reference
                    email.SalesOrder.OrderNbr = salesOrder.OrderNbr;
                    email.SalesOrder.ID = salesOrder.ID;

                    var lineCounter = 1;
                    // One production order of type RO per sales order line, copying quantity and
                    // item and pointing back through order type SO, the order number and the line
                    // number.
                    foreach (SalesOrderDetail detail in email.SalesOrder.Details)
                    {
                        var productionOrder = new ProductionOrder();
                        productionOrder.OrderType = "RO";
                        productionOrder.QtytoProduce = detail.OrderQty;
                        productionOrder.InventoryID = detail.InventoryID;
                        productionOrder.SOOrderNbr = salesOrder.OrderNbr;
                        productionOrder.SOOrderType = "SO";
                        productionOrder.SOLineNbr = detail.LineNbr;
                        lineCounter++;
                        AcumaticaREST.CreateProductionOrder(config, ref productionOrder, settings.Acumatica.Url, settings.Acumatica.Username, settings.Acumatica.Password, settings.Acumatica.Tenant, null, null);
                        //Write ProductionOrder OrderNbr
                        email.ProductionOrders.Add(productionOrder);
                    }
                }

                // Release and linking start only after all orders are created, and only for
                // attachments that got as far as building a sales order.
                foreach (EmailAttachment email in pos.Where(x => x.SalesOrder != null))
                {
                    AcumaticaREST.ReleaseAndLinkProductionOrders(config, email, settings.Acumatica.Url, settings.Acumatica.Username, settings.Acumatica.Password, settings.Acumatica.Tenant, null, null);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                AcumaticaREST.APILogout(settings.Acumatica.Url, settings.Acumatica.Username, settings.Acumatica.Password, settings.Acumatica.Tenant, null, null);
            }

            // Runs after logout in its own session. An attachment without a sales order or order
            // number throws inside the per-item try, and the empty catch skips it.
            using (RestService rs = new RestService(settings.Acumatica.Url, settings.Acumatica.Username, settings.Acumatica.Password, settings.Acumatica.Tenant, "en_US"))
            {
                foreach (EmailAttachment email in pos) {
                    try
                    {
                        AcumaticaREST.PutFile(rs, email.SalesOrder, settings.Acumatica.Url, "SO", email.SalesOrder.OrderNbr.Value.ToString(), email.FileName, email.Content);
                    } catch { }
                }
            }
        }

        /// <summary>
        /// Saves each attachment under the attachments folder unless a file with that name already
        /// exists. In that case the existing file is kept and is what gets parsed later.
        /// </summary>
        private static void WritePOsToDirectory(List<EmailAttachment> pos)
        {
            foreach (var po in pos)
            {
                var file = Path.Combine(FileActions.Attachments, po.FileName);
                if (!File.Exists(file))
                    File.WriteAllBytes(file, po.Content);

                Console.WriteLine(po.FilePath);
            }
        }
    }


}
