/*
 * Stores an uploaded or generated document as a MongoDB record. The constructor stamps it with the
 * creation time and the current session's user. Stored fields the class lacks are ignored when
 * records are read back.
 */
namespace CyroNor.Output
{
    using MongoDB.Bson;
    using MongoDB.Bson.Serialization.Attributes;
    using System;
    using ERP.Domain.Components;

    [BsonIgnoreExtraElements]
    public class WebordDocument
    {
        //  DATA..........................................................

        public ObjectId Id { get; set; }
        public DateTime DateTime { get; set; }
        public int UserId { get; set; }
        public string Head { get; set; }
        public string Body { get; set; }

        //  LIFECYCLE..........................................................

        public WebordDocument()
        {
            this.DateTime = DateTime.Now;
            // Falls back to user 0 when there is no current session.
            this.UserId = SessionHandler.CurrentSession?.UserId ?? 0;
        }
    }
}
