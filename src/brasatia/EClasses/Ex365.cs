/*
 * Wraps an Independentsoft Exchange Web Services client to collect PDF attachments from inbox
 * messages. Each constructor builds a NetworkCredential and a Service from the username and
 * password; the short form uses the Office 365 endpoint. GetPOs then searches the Inbox by subject
 * prefix and fetches every matching message in full. It then fetches each attachment separately
 * and wraps every PDF file attachment in an EmailAttachment for the rest of the import.
 */
using Independentsoft.Exchange;
using System.Collections.Generic;
using System.Net;

namespace brasatia.EClasses
{

    public class Ex365
    {
        private NetworkCredential _credential;
        private Service _service;
        private StandardFolder _folder;

        public NetworkCredential Credential { get { return _credential; } set { _credential = value; } }
        public Service service { get { return _service; } set { _service = value; } }
        public StandardFolder Folder { get { return _folder; } set { _folder = value; } }

        public Ex365()
        {

        }

        public Ex365(string username, string password)
        {
            // Default URL: https://outlook.office365.com/ews/Exchange.asmx
            _credential = new NetworkCredential(username, password);
            _service = new Service("https://outlook.office365.com/ews/Exchange.asmx", _credential);
        }

        public Ex365(string username, string password, string url)
        {
            _credential = new NetworkCredential(username, password);
            _service = new Service(url, _credential);
        }

        public Ex365(string username, string password, string url, StandardFolder folder)
        {
            _credential = new NetworkCredential(username, password);
            _service = new Service(url, _credential);

            _service.GetFolder(folder);
        }

        /// <summary>
        /// Returns one EmailAttachment for each PDF file attachment across all matching Inbox
        /// items; non-message items and messages without PDFs add nothing.
        /// </summary>
        public List<EmailAttachment> GetPOs(string filter, bool hasAttachment = true)
        {
            // The counter runs across all messages in one call, so no two returned names share a
            // counter value, even when different messages carry identically named files.
            var counter = 1;
            var list = new List<EmailAttachment>();
            IsEqualTo comparison = new IsEqualTo(ItemPropertyPath.HasAttachments, hasAttachment);
			Contains containsFilter = new Contains(
			  ItemPropertyPath.Subject, "Example Customer Corp:", ContainmentMode.Prefixed, ContainmentComparison.IgnoreCase);

			// The Id-only shape makes the search return item IDs; full content is loaded per item
			// with GetMessage.
			ItemShape itemShape = new ItemShape(ShapeType.Id);
			FindItemResponse findResponse = _service.FindItem(StandardFolder.Inbox, itemShape, containsFilter);

            for (int i = 0; i < findResponse.Items.Count; i++)
            {
                if (findResponse.Items[i] is Message)
                {
                    ItemId itemId = findResponse.Items[i].ItemId;
                    
					Message message = service.GetMessage(itemId);

                    Console.WriteLine(message.Subject);
					IList<AttachmentInfo> attachments = message.Attachments;

					for (int j = 0; j < attachments.Count; j++)
					{
						Attachment attachment = _service.GetAttachment(attachments[j].Id);

						// Upper-casing the name makes the extension check case-insensitive; other
						// attachment types are skipped.
						if (attachment is FileAttachment && attachment.Name.ToUpper().EndsWith(".PDF"))
						{
							EmailAttachment email = new EmailAttachment();
							FileAttachment fa = (FileAttachment)attachment;

							email.Content = fa.Content;
							// Inserts the counter before the extension, for example invoice.pdf
							// with counter 3 becomes INVOICE3.PDF; stored names are always upper
							// case.
							email.FileName = Path.GetFileName(fa.Name).ToUpper().Replace(".PDF", $"{counter}.PDF");
							counter++;
							// Sender is the From address of the message that contained the
							// attachment.
							email.Sender = message.From.EmailAddress;

							list.Add(email);
						}
					}
				}
            }

            return list;
        }
    }

    public class EmailSettings
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Url { get; set; }
        public StandardFolder Folder { get; set; }
    }
}
