/*
 * Describes how long one machine needs to produce a given quantity, and derives a minute count, a
 * display string and an adjusted speed from it. The constructor stores the inputs. It turns a zero
 * or missing combination height into null. When a processing id is given, it loads the matching
 * MachineProcessing through its own short-lived database context. Speed is quantity per hour. Time
 * and ParsedTime turn quantity divided by speed into whole minutes, rounding up. ParsedTime also
 * uses NewSpeed, which can lower the speed so the run lasts at least MinimumProductionTime hours.
 */
using ERP.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.Peltezo.Requests
{
    public class MachineProductionSpeed
    {
        public Machine Machine { get; set; }
        public MachineProcessing MachineProcessing { get; set; }
        public decimal Speed { get; set; }
        public int? CombinationHeight { get; set; }
        public decimal? StartupTime { get; set; }
        public decimal? MinimumProductionTime { get; set; }
        /// <summary>
        /// Converts the minimum time from hours to whole minutes using Math.Round's default
        /// midpoint-to-even rounding; for example, 1.5 h gives 90.
        /// </summary>
        public decimal? MinimumProductionTimeMin
        {
            get
            {
                if (MinimumProductionTime.HasValue)
                    return Convert.ToInt32(Math.Round(MinimumProductionTime.Value * 60));
                else
                    return null;
            }
        }
        /// <summary>
        /// Minutes needed at the stored speed, rounded up; for example, 10 units at 20 per hour
        /// gives ceil(30) = 30. It is 0 when Speed is 0.
        /// </summary>
        public decimal Time
        {
            get
            {
                return Speed == 0 ? 0 : Convert.ToInt32(Math.Ceiling((Quantity / Speed) * 60));
            }
        }
        public string ParsedTime
        {
            get
            {
                // Uses NewSpeed rather than Speed, so the minimum production time is respected,
                // and adds the startup minutes; a null startup counts as 0.
                var time = (NewSpeed == 0 ? 0 : Convert.ToInt32(Math.Ceiling((Quantity / NewSpeed) * 60))) + StartupTime.GetValueOrDefault();
                // For example, 125 minutes gives hours = 2, and 125 % 60 = 5, so the text is "2 h
                // 5 min"; anything under 60 drops the hours part.
                int hours = Convert.ToInt32(Math.Floor(time / 60));
                if(hours == 0)
                {
                    return $"{Convert.ToInt32(time) % 60 } min";
                } else
                {
                    return $"{hours} h {Convert.ToInt32(time) % 60 } min";
                }
            }
        }
        /// <summary>
        /// The local speed actually holds hours of work (Quantity / Speed). If that is shorter than
        /// MinimumProductionTime, the speed is cut so the quantity fills the minimum; for example,
        /// 10 units at 20/h is 0.5 h, and with a 2 h minimum it returns ceil(10 / 2) = 5.
        /// </summary>
        public decimal NewSpeed
        {
            get
            {
                var speed = Speed == 0 ? 0 : Quantity / Speed;
                // When Speed is 0 the hours value is 0, so any positive minimum still takes this
                // branch.
                if (MinimumProductionTime != null && speed < MinimumProductionTime && MinimumProductionTime != null) 
                    return Math.Ceiling(Quantity / MinimumProductionTime.Value);
                else
                    return Speed;
            }
        }
        /// <summary>
        /// True when NewSpeed differs from Speed, which happens only when the minimum-time branch
        /// produced a different value.
        /// </summary>
        public bool ShouldOverrideSpeed
        {
            get
            {
                return Speed != NewSpeed;
            }
        }
        public decimal Quantity { get; set; }
        public decimal PiecesQuantity { get; set; }
        /// <summary>
        /// A machine type whose RoleCode is "BP" always gives "trocla". Otherwise, it gives "piece"
        /// when Quantity is 1 or PiecesQuantity is a whole number, and "m2" in every other case.
        /// Machine and its MachineType must be set.
        /// </summary>
        public string MeasureUnit { get { return (Quantity == 1 || PiecesQuantity % 1 == 0) && Machine.MachineType.RoleCode != "BP" ? "piece" : Machine.MachineType.RoleCode == "BP" ? "trocla" : "m2"; } }
        public MachineProductionSpeed(Machine machine, decimal speed, decimal? minimumProductionTime, decimal quantity, decimal piecesQuantity, int? machineProcessingId = null, decimal? startupTime = null, int? combinationHeight = 0)
        {
            Machine = machine;
            Speed = speed;
            MinimumProductionTime = minimumProductionTime;

            Quantity = quantity;
            PiecesQuantity = piecesQuantity;
            StartupTime = startupTime;
            // Zero and null are both stored as null, so callers see no height rather than a height
            // of 0.
            if (MathExtensions.IsNullOrZero(combinationHeight))
                CombinationHeight = null;
            else
                CombinationHeight = combinationHeight.Value;

            // A null or zero id skips the query, which leaves MachineProcessing null; an id with
            // no matching row also leaves it null.
            if (!MathExtensions.IsNullOrZero(machineProcessingId))
            {
                using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                {
                    MachineProcessing = dbContext.MachineProcessings.Where(x => x.Id == machineProcessingId.Value).FirstOrDefault();
                }
            }
        }
    }
}
