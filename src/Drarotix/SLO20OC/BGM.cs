/*
 * Describes the opening row of an SLO20OC file: four columns holding the segment tag, the message
 * tag and the customer code twice. BGMMap fixes the column order that CsvHelper writes.
 */
using CsvHelper.Configuration;

namespace CyroNor.Drarotix.SLO20OC
{
    public class BGM
    {
        #region Properties

        public string SegmentId { get; set; }

        public string MessageId { get; set; }

        public string SubjectId { get; set; }

        public string Subject2Id { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// The constructor fills every column, so a new instance can be written as-is, as the
        /// SLO20OC writer does.
        /// </summary>
        public BGM()
        {
            SegmentId = "BGM";
            MessageId = "SLO20OC";
            SubjectId = DrarotixManager.CustomerCode;
            Subject2Id = DrarotixManager.CustomerCode; // fisso
        }

        #endregion Constructors
    }

    public sealed class BGMMap : ClassMap<BGM>
    {
        #region Constructors

        public BGMMap()
        {
            Map(m => m.SegmentId).Index(0).Default("BGM");
            Map(m => m.MessageId).Index(1).Default("SLO20OC");
            Map(m => m.SubjectId).Index(2).Default(DrarotixManager.CustomerCode);
            Map(m => m.Subject2Id).Index(3).Default(DrarotixManager.CustomerCode); // fisso
        }

        #endregion Constructors
    }
}
