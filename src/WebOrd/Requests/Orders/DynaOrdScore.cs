/*
 * Pairs a score value with a score type that can be known either by id or by code. Each side
 * resolves the other lazily from the ScoreTypes table, through its own ErpDatabaseContainer, and
 * caches the result.
 */
using System.Linq;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.WebOrd.Requests.Orders
{
    public class DynaOrdScore
    {
        private int? _typeId;
        private string _scoreType;

        public int TypeId
        {
            get
            {
                // Looks up the id for the ScoreType code and falls back to the default type. When
                // neither exists, 0 is cached, and no later read queries again.
                if (!_typeId.HasValue)
                {
                    using (var ctx = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                    {
                        _typeId = ctx.ScoreTypes.Where(x => !x.IsDeleted && x.Code == ScoreType).Select(x => x.Id).FirstOrDefault();
                        if (_typeId == 0)
                        {
                            _typeId = ctx.ScoreTypes.Where(x => x.IsDefault && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();
                        }
                    }
                }
                return _typeId.GetValueOrDefault(0);
            }
            set => _typeId = value;
        }
        public string ScoreType
        {
            get
            {
                // Resolves only when an id is set and non-zero and no code is cached. A default or
                // missing type becomes an empty code, so ScoresString shows such scores as just
                // their value. With no id set, a null code is returned unchanged.
                if (!_typeId.IsNullOrZero() && _scoreType == null)
                {
                    using (var ctx = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                    {
                        var scoreType = ctx.ScoreTypes.Where(x => !x.IsDeleted && x.Id == TypeId).FirstOrDefault();
                        if (scoreType == null || scoreType.IsDefault)
                        {
                            _scoreType = string.Empty;
                        }
                        else
                        {
                            _scoreType = scoreType.Code;
                        }
                    }
                }
                return _scoreType;
            }
            set => _scoreType = value;
        }
        public int Value { get; set; }
    }
}
