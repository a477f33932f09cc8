// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): in-memory attachments of an item, held as
// bytes (an attached file is read when added; SaveAsFile writes it out again).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    public class MailAttachment : Attachment
    {
        private readonly AttachmentList _owner;

        public MailAttachment(AttachmentList owner, string fileName, byte[] content, OlAttachmentType type, string pathName = null)
        {
            _owner = owner;
            FileName = fileName;
            DisplayName = fileName;
            Content = content ?? new byte[0];
            Type = type;
            PathName = pathName;
        }

        public byte[] Content { get; }

        /// <summary>The attached item, for an embedded item.</summary>
        public Mail EmbeddedItem { get; internal set; }

        public int Index => _owner.List.IndexOf(this) + 1;
        public string DisplayName { get; set; }
        public string FileName { get; }
        public string PathName { get; }
        public int Position { get; set; }
        public int Size => Content.Length;
        public OlAttachmentType Type { get; }
        public PropertyAccessor PropertyAccessor { get; } = new PropertyBag();

        /// <summary>
        /// For an embedded item this writes a plain-text subject and body, unlike Outlook, which
        /// saves the item as a .msg file; such an attachment's own Content is empty, so its Size is
        /// 0.
        /// </summary>
        public void SaveAsFile(string Path)
        {
            if (EmbeddedItem != null)
            {
                File.WriteAllText(Path, "Subject: " + EmbeddedItem.Subject + "\r\n\r\n" + EmbeddedItem.Body);
                return;
            }

            File.WriteAllBytes(Path, Content);
        }

        public void Delete() => _owner.Delete(this);
    }

    public class AttachmentList : ComList<Attachment>, Attachments
    {
        private readonly Mail _mail;

        public AttachmentList(Mail mail) : base(a => a.DisplayName)
        {
            _mail = mail;
        }

        public event Action<Attachment> AttachmentAdd;
        public event Action<Attachment> AttachmentRemove;

        public Attachment this[object Index] => Get(Index);

        /// <summary>Adds a file (by path) or an item; Type, Position and DisplayName are as given or taken from the source.</summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            MailAttachment attachment;
            if (Source is Mail item)
            {
                attachment = new MailAttachment(this, (item.Subject ?? "Untitled") + ".msg", new byte[0], OlAttachmentType.olEmbeddeditem) { EmbeddedItem = item.Clone() };
            }
            else if (Source is string path)
            {
                if (!File.Exists(path))
                {
                    throw new COMException("Cannot find this file: " + path);
                }

                var type = Type is OlAttachmentType t ? t : Type is int i ? (OlAttachmentType)i : OlAttachmentType.olByValue;
                attachment = new MailAttachment(this, System.IO.Path.GetFileName(path), File.ReadAllBytes(path), type, path);
            }
            else
            {
                throw new ArgumentException("An attachment source is a file path or an item.", nameof(Source));
            }

            if (DisplayName is string name && name.Length > 0)
            {
                attachment.DisplayName = name;
            }

            if (Position != null && !(Position is System.Reflection.Missing))
            {
                attachment.Position = Convert.ToInt32(Position);
            }

            List.Add(attachment);
            AttachmentAdd?.Invoke(attachment);
            _mail.Changed("Attachments");
            return attachment;
        }

        public void Remove(int Index) => Delete((MailAttachment)Get(Index));

        internal void Delete(MailAttachment attachment)
        {
            if (List.Remove(attachment))
            {
                AttachmentRemove?.Invoke(attachment);
                _mail.Changed("Attachments");
            }
        }

        internal void CopyFrom(AttachmentList other)
        {
            foreach (MailAttachment a in other.List)
            {
                List.Add(new MailAttachment(this, a.FileName, a.Content, a.Type, a.PathName) { DisplayName = a.DisplayName, Position = a.Position, EmbeddedItem = a.EmbeddedItem });
            }
        }
    }
}
