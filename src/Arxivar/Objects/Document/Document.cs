/*
 * Holds the upload buffer ids that SendDocumentObject sends as its document member.
 */
using System.Collections.Generic;

namespace CyroNor.Arxivar.Objects.Document
{
    public class Document
    {
        public List<string> bufferIds { get; set; }

        public Document(List<string> _bufferIds)
        {
            bufferIds = _bufferIds;
        }
    }
}
