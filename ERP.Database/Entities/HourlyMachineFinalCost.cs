/*
 * Stores the fixed, variable and amortization hourly costs of a machine for a month and year.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class HourlyMachineFinalCost
    {
        public int Id { get; set; }
        public decimal AmortizationCost { get; set; }
        public decimal FixCost { get; set; }
        public int? MachineId { get; set; }
        /// <summary>
        /// Month and Year are nullable ints, and nothing here checks their range or sums the costs.
        /// </summary>
        public int? Month { get; set; }
        public decimal VariableCost { get; set; }
        public int? Year { get; set; }
    }
}
