/*
 * Drives the ERP through one RestService session that Config logs in and keeps in a static field
 * until APILogout ends it. The other calls take the service as an argument. Each put's returned
 * record matters: the sales order replaces the caller's through ref, and production orders come
 * back numbered. Those numbers are what the release step posts and links onto the email's sales
 * order lines.
 */
using Acumatica.Default_20_200_001.Model;
using Acumatica.Manufacturing_21_200_001.Model;
using Acumatica.RESTClient.Model;
using brasatia.EClasses;
using brasatia.FClasses;

namespace brasatia.AClasses
{
    public class AcumaticaREST
    {
        /// <summary>
        /// Paths are relative: RestService ends the base address with a slash, so these are
        /// appended to it instead of replacing its last segment.
        /// </summary>
        const string SalesOrderPath = "entity/Default/20.200.001/SalesOrder";
        const string ProductionOrderPath = "entity/MANUFACTURING/21.200.001/ProductionOrder";

        // The session that Config logs in and APILogout ends
        private static RestService _session;

        public static RestService Config(string url, string username, string password, string tenant, string branch, string locale)
        {
            _session = new RestService(url, username, password, tenant, locale, branch);
            return _session;
        }

        public static void APILogout(string url, string username, string password, string tenant, string branch, string locale)
        {
            _session?.Dispose();
            _session = null;
        }

        public static void CreateSalesOrder(ref SalesOrder salesOrder, RestService config, string fileName, byte[] content)
        {
            try
            {
                // On any failure the bytes go to Failures and the exception is rethrown; Successes
                // is written only after Put returns.
                salesOrder = config.Put(SalesOrderPath, salesOrder);
            }
            catch
            {
                File.WriteAllBytes(Path.Combine(FileActions.Failures, fileName), content);
                throw;
            }
            File.WriteAllBytes(Path.Combine(FileActions.Successes, fileName), content);
        }

        public static void CreateProductionOrder(RestService config, ref ProductionOrder productionOrder, string url, string username, string password, string tenant, string branch, string locale)
        {
            productionOrder = config.Put(ProductionOrderPath, productionOrder);
        }

        public static void ReleaseAndLinkProductionOrders(RestService config, EmailAttachment email, string url, string username, string password, string tenant, string branch, string locale)
        {
            // Json drops null fields, so this put sends only the order's key and each line's link
            // fields.
            var salesOrder = new SalesOrder { OrderType = "SO", OrderNbr = email.SalesOrder.OrderNbr, Details = new List<SalesOrderDetail>() };
            foreach (ProductionOrder productionOrder in email.ProductionOrders)
            {
                config.Post($"{ProductionOrderPath}/ReleaseOrder", new { entity = productionOrder });

                // Link the production order to its sales order line
                var customFields = new Dictionary<string, CustomField>();
                customFields.Add("AMorderType", new CustomField { Type = "CustomStringField", Value = productionOrder.OrderType.Value });
                customFields.Add("AMProdOrdID", new CustomField { Type = "CustomStringField", Value = productionOrder.ProductionNbr.Value });
                var detail = new SalesOrderDetail { LineNbr = productionOrder.SOLineNbr, Custom = new Dictionary<string, Dictionary<string, CustomField>>() };
                detail.Custom.Add("Transactions", customFields);
                salesOrder.Details.Add(detail);
            }
            // Post and Put throw on a refused call, so Released is set only after every release
            // succeeded, and Linked only after the link put.
            email.Released = true;

            config.Put(SalesOrderPath, salesOrder);
            email.Linked = true;
        }

        public static void PutFile(RestService rs, SalesOrder salesOrder, string url, string orderType, string orderNbr, string fileName, byte[] content)
        {
            // The content goes as raw bytes with no content type set.
            rs.Send(HttpMethod.Put, $"{SalesOrderPath}/{orderType}/{orderNbr}/files/{fileName}", new ByteArrayContent(content));
        }
    }
}
