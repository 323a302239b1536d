// Stands in for the Independentsoft Exchange client and the Exchange server: the url names a
// mailbox folder on disk, one subfolder per standard folder, one .eml file per message, read
// with MimeKit. Credentials are not checked.
using System.Net;
using MimeKit;

namespace Independentsoft.Exchange
{
    public enum StandardFolder
    {
        Inbox
    }

    public enum ShapeType
    {
        Id
    }

    public enum ContainmentMode
    {
        Prefixed
    }

    public enum ContainmentComparison
    {
        IgnoreCase
    }

    public enum ItemPropertyPath
    {
        Subject,
        HasAttachments
    }

    public class ItemShape
    {
        public ItemShape(ShapeType shapeType)
        {
        }
    }

    public abstract class Restriction
    {
        internal abstract bool Matches(MimeMessage message);
    }

    public class IsEqualTo : Restriction
    {
        private bool _value;

        // Only HasAttachments is compared
        public IsEqualTo(ItemPropertyPath path, bool value)
        {
            _value = value;
        }

        internal override bool Matches(MimeMessage message)
        {
            return message.Attachments.Any() == _value;
        }
    }

    public class Contains : Restriction
    {
        private string _text;

        // Only a subject prefix, case ignored
        public Contains(ItemPropertyPath path, string text, ContainmentMode mode, ContainmentComparison comparison)
        {
            _text = text;
        }

        internal override bool Matches(MimeMessage message)
        {
            return (message.Subject ?? "").StartsWith(_text, StringComparison.OrdinalIgnoreCase);
        }
    }

    public record ItemId(string File);

    public record AttachmentId(string File, int Index);

    public record Mailbox(string EmailAddress);

    public record AttachmentInfo(AttachmentId Id);

    public class Item
    {
        public ItemId ItemId { get; set; }
    }

    public class Message : Item
    {
        public string Subject { get; set; }
        public Mailbox From { get; set; }
        public IList<AttachmentInfo> Attachments { get; set; }
    }

    public class Attachment
    {
        public string Name { get; set; }
    }

    public class FileAttachment : Attachment
    {
        public byte[] Content { get; set; }
    }

    public class FindItemResponse
    {
        public IList<Item> Items { get; } = new List<Item>();
    }

    public class Service
    {
        private string _url;

        public Service(string url, NetworkCredential credential)
        {
            _url = url;
        }

        public DirectoryInfo GetFolder(StandardFolder folder)
        {
            var path = Path.Combine(_url, folder.ToString());
            if (!Directory.Exists(path))
                throw new DirectoryNotFoundException($"Folder {folder} was not found in {_url}.");
            return new DirectoryInfo(path);
        }

        public FindItemResponse FindItem(StandardFolder folder, ItemShape shape, Restriction restriction)
        {
            var response = new FindItemResponse();
            foreach (var file in GetFolder(folder).GetFiles("*.eml").OrderBy(x => x.Name))
            {
                if (restriction.Matches(MimeMessage.Load(file.FullName)))
                    response.Items.Add(new Message { ItemId = new ItemId(file.FullName) });
            }
            return response;
        }

        public Message GetMessage(ItemId itemId)
        {
            var message = MimeMessage.Load(itemId.File);
            return new Message
            {
                ItemId = itemId,
                Subject = message.Subject,
                From = new Mailbox(message.From.Mailboxes.FirstOrDefault()?.Address),
                Attachments = message.Attachments.Select((x, i) => new AttachmentInfo(new AttachmentId(itemId.File, i))).ToList()
            };
        }

        public Attachment GetAttachment(AttachmentId attachmentId)
        {
            var entity = MimeMessage.Load(attachmentId.File).Attachments.ElementAt(attachmentId.Index);
            if (entity is not MimePart part)
                return new Attachment { Name = entity.ContentType.Name };

            using var stream = new MemoryStream();
            part.Content.DecodeTo(stream);
            return new FileAttachment { Name = part.FileName, Content = stream.ToArray() };
        }
    }
}
