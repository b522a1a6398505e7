/*
 * Holds a named category that Attachment.AttachmentType refers to.
 */
using System;
using System.Collections.Generic;
using ERP.Database;

namespace ERP.Attachments
{
    public partial class AttachmentType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
