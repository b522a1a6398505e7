/*
 * Describes a named attachment and sits in ERP.Attachments rather than ERP.Database.
 * AttachmentTypeId matches the AttachmentType navigation by name.
 */
using System;
using System.Collections.Generic;
using ERP.Database;

namespace ERP.Attachments
{
    public partial class Attachment
    {
        public int Id { get; set; }
        public int? AttachmentTypeId { get; set; }
        public bool IsDeleted { get; set; }
        public string Name { get; set; }
        public int? TableRecordId { get; set; }
        public virtual AttachmentType AttachmentType { get; set; }
    }
}
