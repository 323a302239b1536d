/*
 * Carries one PDF attachment from the mailbox through the import. It holds the file bytes and
 * sender, the sales order built from the PDF, the production orders created for its lines, release
 * and link flags, and error messages. The constructor creates both lists empty, so callers can add
 * to them without null checks.
 */
using Acumatica.Default_20_200_001.Model;
using Acumatica.Manufacturing_21_200_001.Model;

namespace brasatia.EClasses
{
	public class EmailAttachment
	{
		public EmailAttachment()
		{
			_productionOrders = new List<ProductionOrder>();
			_errors = new List<string>();
		}
		public byte[] Content { get; set; }
		public string Sender { get; set; }
		public string FileName { get; set; }

		/// <summary>
		/// Built on each read from the executable's folder and FileName. It points to the same file
		/// that Program.WritePOsToDirectory writes, and Path.Combine throws if FileName is still
		/// null.
		/// </summary>
		public string FilePath
		{
			get
			{
				var path = Path.Combine(FClasses.FileActions.ExecFile, "attachments", FileName);
				return path;
			}
		}
		public SalesOrder? SalesOrder { get; set; }
		public string SalesOrderNumber { get; set; }
		private List<ProductionOrder> _productionOrders { get; set; }
		public List<ProductionOrder> ProductionOrders { get { return _productionOrders;} set { _productionOrders = value; } }
		private bool _released = false;
		public bool Released { get { return _released; } set { _released= value; } }
		private bool _linked = false;
		public bool Linked { get { return _linked; } set { _linked = value; } }

		private List<string> _errors { get; set; }
		public List<string> Errors { get { return _errors; } set { _errors = value; } }

	}

}
