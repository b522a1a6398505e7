/*
 * Describes a four-field CSV segment and binds it to columns by position, so SegmentId is column 0
 * and Subject2Id is column 3.
 */
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using System;

namespace CyroNor.Evrarex.SLO20OCC
{

    #region "BGM"
    public class BGM
    {
        public string SegmentId { get; set; }
        public string MessageId { get; set; }
        public string SubjectId { get; set; }
        public string Subject2Id { get; set; }
        public BGM()
        {

        }
    }
    public sealed class BGMMap : ClassMap<BGM>
    {
        public BGMMap()
        {
            Map(m => m.SegmentId).Index(0);
            Map(m => m.MessageId).Index(1);
            Map(m => m.SubjectId).Index(2);
            Map(m => m.Subject2Id).Index(3);
        }
    }
    #endregion

}
