/*
 * Describes one order row. It keeps the codes received for quality, measure unit, certification,
 * declaration and scores, and turns them into ERP ids. Most id getters work the same way: on the
 * first read they open their own ErpDatabaseContainer on the selected connection string, look up
 * the code, and cache the result in a private field. Assigning an id replaces the cached value.
 * The sheet area is recomputed whenever width or length changes. Scores can be edited as a single
 * dash-separated string or through one score type shared by every score.
 */
using ERP.Database;
using ERP.Database.Views;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Extensions;
using ERP.Domain.Utilities.MathExtensions;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CyroNor.WebOrd.Requests.Orders
{
    public class DynaOrdOrderRow : BaseViewItem
    {
        private int _sheetWidth;
        private int _sheetLength;
        private decimal _m2Sheet;
        [BsonIgnore]
        private string _qualityPapers;
        [BsonIgnore]
        private int? _certificationId;
        [BsonIgnore]
        private int? _declarationId;
        [BsonIgnore]
        private int? _deliveryModeId;
        [BsonIgnore]
        private int? _destinationId;
        [BsonIgnore]
        private int? _productionQualityId;
        private DateTime _productionDate;
        [BsonIgnore]
        private int? _measureUnitId;

        public string QualityCode { get; set; }
        public string QualityDescription { get; set; }
        [BsonIgnore]
        public string NewQualityCode { get; set; }
        [BsonIgnore]
        public string NewQualityDescription { get; set; }
        public string MeasureUnitCode { get; set; }
        public string CertificationCode { get; set; }
        public string DeclarationCode { get; set; }
        public string CustomerReference { get; set; }
        public int? CustomerReferenceRow { get; set; }
        public DateTime? CustomerReferenceDate { get; set; }

        public int SheetWidth
        {
            get => _sheetWidth;
            set
            {
                _sheetWidth = value;
                // The width times length product is worked out in int before the division by
                // 1,000,000 as decimal, so it must fit in an int. For example, 1200 by 800 gives
                // 960000, which becomes 0.96.
                M2Sheet = _sheetWidth * _sheetLength / 1000000m;
                NotifyPropertyChanged("SheetWidth");
            }
        }
        public int SheetLength
        {
            get => _sheetLength;
            set
            {
                _sheetLength = value;
                // Same formula as in SheetWidth, so M2Sheet stays current whichever dimension is
                // set last.
                M2Sheet = _sheetWidth * _sheetLength / 1000000m;
                NotifyPropertyChanged("SheetLength");
            }
        }
        [BsonIgnore]
        public decimal M2Sheet
        {
            get => _m2Sheet;
            set
            {
                _m2Sheet = value;
                NotifyPropertyChanged("M2Sheet");
            }
        }
        public decimal Quantity { get; set; }
        public DateTime DeliveryDate { get; set; }
        public decimal Price { get; set; }
        public string PurchaseOrderRequestReference { get; set; }
        public List<DynaOrdScore> Scores { get; set; }
        public string Notes { get; set; }
        public int ScoreTypeId
        {
            // Reads the first score's TypeId, which may query the database, and returns 0 when
            // there are no scores.
            get => Scores.FirstOrDefault()?.TypeId ?? 0;
            set
            {
                Scores.ForEach(x => x.TypeId = value);
                // Clearing the cached code makes each ScoreType getter reload the code for the new
                // id on its next read.
                Scores.ForEach(x => x.ScoreType = null);
                NotifyPropertyChanged("ScoreTypeId");
                NotifyPropertyChanged("ScoresString");
            }
        }
        public string ScoresString
        {
            get
            {
                if (Scores != null)
                {
                    // Each score becomes its value followed by its type code, joined by dashes.
                    // For example, (30,"") and (50,"A") give "30-50A". Reading ScoreType may hit
                    // the database.
                    return String.Join("-", Scores.Select(x => string.Format("{0}{1}", x.Value, x.ScoreType)));
                }
                return string.Empty;
            }
            set
            {
                _parseScoresString(value);
                NotifyPropertyChanged("ScoresString");
                NotifyPropertyChanged("ScoreTypeId");
            }
        }

        private void _parseScoresString(string input)
        {
            // The list is replaced, not merged. The new scores have no TypeId yet, so later TypeId
            // reads resolve it from the parsed code.
            Scores = new List<DynaOrdScore>();
            var scores = input.Split('-');
            foreach (var score in scores)
            {
                // The pattern is not anchored. It takes the first run of digits and any letters
                // right after them, so "A30B" yields 30 with "B". A piece with no digit, such as
                // "x", is dropped. A digit run too large for int makes int.Parse throw.
                var match = Regex.Match(score, @"(\d+)([A-Za-z]*)");
                if (match.Success)
                {
                    Scores.Add(new DynaOrdScore() { Value = int.Parse(match.Groups[1].Value), ScoreType = match.Groups[2].Value });
                }
            }
        }
        [BsonIgnore]
        public string QualityPapers
        {
            get
            {
                // A result of string.Empty (quality not found) is not null, so it stays cached.
                // While QualityCode is blank, nothing is computed and null is returned.
                if (_qualityPapers == null && !string.IsNullOrWhiteSpace(QualityCode))
                {
                    _qualityPapers = _getQualityPapers();
                }

                return _qualityPapers;
            }
            set => _qualityPapers = value;
        }
        [BsonIgnore]
        public int FluteId { get; set; }
        [BsonIgnore]
        public int? CertificationId
        {
            get
            {
                // The lookup runs only while _certificationId is null. If a code is not found,
                // null is stored, so each later read queries again.
                if (!_certificationId.HasValue && !string.IsNullOrWhiteSpace(CertificationCode))
                {
                    using (var ctx = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                    {
                        _certificationId = ctx.Certifications.FirstOrDefault(x => !x.IsDeleted && x.Code == CertificationCode)?.Id;
                    }
                }
                return _certificationId;
            }
            set => _certificationId = value;
        }

        [BsonIgnore]
        public int? DeclarationId
        {
            get
            {
                // Same lookup-and-cache rule as CertificationId, using the Declarations table.
                if (!_declarationId.HasValue && !string.IsNullOrWhiteSpace(DeclarationCode))
                {
                    using (var ctx = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                    {
                        _declarationId = ctx.Declarations.FirstOrDefault(x => !x.IsDeleted && x.Code == DeclarationCode)?.Id;
                    }
                }
                return _declarationId;
            }
            set => _declarationId = value;
        }
        [BsonIgnore]
        public int OriginalProductionQualityId { get; set; }
        [BsonIgnore]
        public int DeliveryModeId
        {
            get
            {
                // The default delivery mode is tried first, then the first mode that is not
                // deleted. FirstOrDefault stores 0 when neither exists, so after the first read
                // the field has a value and no further query runs.
                if (!_deliveryModeId.HasValue)
                {
                    using (var ctx = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                    {
                        if (_deliveryModeId.IsNullOrZero())
                        {
                            _deliveryModeId = ctx.DeliveryModes.Where(x => x.IsDefault && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();
                        }
                        if (_deliveryModeId.IsNullOrZero())
                        {
                            _deliveryModeId = ctx.DeliveryModes.Where(x => !x.IsDeleted).Select(x => x.Id).FirstOrDefault();
                        }
                    }
                }
                return _deliveryModeId.GetValueOrDefault(0);
            }
            set
            {
                _deliveryModeId = value;
                NotifyPropertyChanged("DeliveryModeId");
            }
        }

        [BsonIgnore]
        public int? DestinationId
        {
            get => _destinationId;
            set
            {
                _destinationId = value;
                NotifyPropertyChanged("DestinationId");
            }
        }
        
        [BsonIgnore]
        public int ProductionQualityId
        {
            get
            {
                // The lookup also records OriginalProductionQualityId, so HasEditedQuality stays
                // false until the setter picks a different id. An unknown code caches 0.
                if (!_productionQualityId.HasValue && !string.IsNullOrWhiteSpace(QualityCode))
                {
                    using (var ctx = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                    {
                        _productionQualityId = ctx.Qualities.FirstOrDefault(x => !x.IsDeleted && x.Code == QualityCode)?.Id ?? 0;
                        OriginalProductionQualityId = _productionQualityId.Value;
                        NotifyPropertyChanged("HasEditedQuality");
                    }
                }
                return _productionQualityId.GetValueOrDefault(0);
            }
            set
            {
                // The original id is not changed here. If the setter runs before the getter ever
                // has, the cached value stops the lookup, OriginalProductionQualityId stays 0, and
                // any non-zero id counts as edited.
                _productionQualityId = value;
                // Only a non-zero id loads the new code and description. Setting 0 leaves the
                // earlier NewQualityCode and NewQualityDescription in place.
                if (!_productionQualityId.IsNullOrZero())
                {
                    using (var ctx = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                    {
                        var quality = ctx.Qualities.Where(x => x.Id == _productionQualityId).FirstOrDefault();
                        if (quality != null)
                        {
                            NewQualityCode = quality.Code;
                            NewQualityDescription = quality.Description;
                        }
                    }
                }
                NotifyPropertyChanged("ProductionQualityId");
                NotifyPropertyChanged("HasEditedQuality");
            }
        }
        public DateTime ProductionDate
        {
            get
            {
                // An unset date takes DeliveryDate on the first read and then keeps it, so later
                // changes to DeliveryDate do not carry over.
                if (_productionDate == DateTime.MinValue)
                {
                    _productionDate = DeliveryDate;
                }
                return _productionDate;
            }
            set => _productionDate = value;
        }
        [BsonIgnore]
        public int MeasureUnitId
        {
            get
            {
                if (!_measureUnitId.HasValue)
                {
                    using (var ctx = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                    {
                        // With a code, the unit is looked up by code. Without one, the first unit
                        // with Type 4 that IsAvailableOnSheetsOrders is used. Either way 0 is
                        // cached when nothing matches, so Value is safe to read.
                        if (!string.IsNullOrWhiteSpace(MeasureUnitCode))
                        {
                            _measureUnitId = ctx.MeasureUnits.FirstOrDefault(x => !x.IsDeleted && x.Code == MeasureUnitCode)?.Id ?? 0;
                        }
                        else
                        {
                            _measureUnitId = ctx.MeasureUnits.FirstOrDefault(x => !x.IsDeleted && x.Type == 4 && x.IsAvailableOnSheetsOrders)?.Id ?? 0;
                        }

                    }
                }
                return _measureUnitId.Value;
            }
            set => _measureUnitId = value;
        }

        /// <summary>
        /// Comparing reads ProductionQualityId, which can trigger its first database lookup and so
        /// set the original id before the comparison.
        /// </summary>
        public bool HasEditedQuality { get => ProductionQualityId != OriginalProductionQualityId; }
        /// <summary>
        /// Built in the same way and the same format as the order-level CustomerReferenceString.
        /// </summary>
        public string CustomerReferenceString
        {
            get
            {
                string result = CustomerReference;
                if (CustomerReferenceRow.HasValue)
                {
                    result += " / " + CustomerReferenceRow;
                }
                if (CustomerReferenceDate.HasValue)
                {
                    result += String.Format(" - {0:dd/MM/yyyy}", CustomerReferenceDate);
                }
                return result;
            }
        }

        public DynaOrdOrderRow()
        {
            Scores = new List<DynaOrdScore>();
        }

        private string _getQualityPapers()
        {
            // One context serves all the lookups. The text is the flute code, " - ", then the
            // outer liner and three flute/inner-liner pairs separated by spaces. A missing part
            // becomes an empty string but keeps its space, so a quality with only F, O, F1 and I1
            // gives "F - O F1 I1" followed by four trailing spaces.
            using (var ctx = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                var quality = ctx.Qualities.FirstOrDefault(x => !x.IsDeleted && x.Code == QualityCode);
                if (quality == null)
                {
                    return string.Empty;
                }
                else
                {
                    FluteId = quality.FluteId ?? 0;
                    var flute = ctx.FluteDefinitions.FirstOrDefault(x => x.Id == quality.FluteId)?.Code ?? string.Empty;
                    var outerliner = ctx.PaperTypes.FirstOrDefault(x => x.Id == quality.OuterlinerId)?.Code ?? string.Empty;
                    var flute1Paper = ctx.PaperTypes.FirstOrDefault(x => x.Id == quality.Flute1Id)?.Code ?? string.Empty;
                    var innerliner1 = ctx.PaperTypes.FirstOrDefault(x => x.Id == quality.Innerliner1Id)?.Code ?? string.Empty;
                    var flute2Paper = ctx.PaperTypes.FirstOrDefault(x => x.Id == quality.Flute2Id)?.Code ?? string.Empty;
                    var innerliner2 = ctx.PaperTypes.FirstOrDefault(x => x.Id == quality.Innerliner2Id)?.Code ?? string.Empty;
                    var flute3Paper = ctx.PaperTypes.FirstOrDefault(x => x.Id == quality.Flute3Id)?.Code ?? string.Empty;
                    var innerliner3 = ctx.PaperTypes.FirstOrDefault(x => x.Id == quality.Innerliner3Id)?.Code ?? string.Empty;
                    return flute + " - " + outerliner + " " + flute1Paper + " " + innerliner1 + " " + flute2Paper + " " + innerliner2 + " " + flute3Paper + " " + innerliner3;
                }

            }
        }
    }
}
