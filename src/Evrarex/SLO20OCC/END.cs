/*
 * Maps a one-column segment: SegmentId is read from or written to column 0 by position.
 */
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;

namespace CyroNor.Evrarex.SLO20OCC
{
    #region "END"
    public class END
    {
        public string SegmentId { get; set; }
        public END()
        {

        }
    }
    public sealed class ENDMap : ClassMap<END>
    {
        public ENDMap()
        {
            Map(m => m.SegmentId).Index(0);
        }
    }
    #endregion
}
