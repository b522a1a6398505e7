using System;
using System.Threading.Tasks;
using ERP.Database;

namespace ERP.Domain.Estimates
{
    /// <summary>The estimate of a multi-BOM: the cost of each component for a lot.</summary>
    public class MultiEstimateHub
    {
        private readonly MultiBom _multiBom;

        public MultiEstimateHub(MultiBom multiBom) {
            _multiBom = multiBom;
        }

        public Task Initialize() => throw new NotImplementedException("TODO-REAL: the multi-BOM estimate engine is not written yet");

        public Task AddLotAsync(int quantity) => throw new NotImplementedException("TODO-REAL");
    }
}
