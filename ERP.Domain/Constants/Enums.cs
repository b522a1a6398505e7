namespace ERP.Domain.Constants
{
    /// <summary>Transaction types with a fixed id.</summary>
    public enum TransactionTypeEnum
    {
        OrdineSoggettoAdAutorizzazione = 1
    }

    /// <summary>Transaction states with a fixed id.</summary>
    public enum TransactionStateEnum
    {
        SuspendedRow = 1
    }
}
