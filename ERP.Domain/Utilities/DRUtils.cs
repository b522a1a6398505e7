/*
 * Exposes the "DR" exchange settings as static properties. Each property reads its own
 * "DR."-prefixed key through AppSettings on every access, so nothing is cached and a changed
 * setting shows on the next read. Flags use the typed GetValue<bool>, while transaction type codes
 * use the untyped GetValue and come back as text.
 */
using ERP.Domain.Components;

namespace ERP.Domain.Utilities
{
    /// <summary>Settings of the exchange with the plant's scheduling system (category "DR").</summary>
    public static class DRUtils
    {
        /// <summary>
        /// There is one switch per status message kind. Each reads its own key, so enabling one has
        /// no effect on the others.
        /// </summary>
        public static bool IsPalletStatusEnabled => AppSettings.GetValue<bool>("DR.IsPalletStatusEnabled");
        public static bool IsCombinationStatusEnabled => AppSettings.GetValue<bool>("DR.IsCombinationStatusEnabled");
        public static bool IsRollStatusEnabled => AppSettings.GetValue<bool>("DR.IsRollStatusEnabled");
        public static bool IsOrderStatusEnabled => AppSettings.GetValue<bool>("DR.IsOrderStatusEnabled");
        public static bool IsOrderStatusProductTransactionsEnabled => AppSettings.GetValue<bool>("DR.IsOrderStatusProductTransactionsEnabled");
        public static bool IsMachineLoadEnabled => AppSettings.GetValue<bool>("DR.IsMachineLoadEnabled");
        public static bool IsLoadingListStatusEnabled => AppSettings.GetValue<bool>("DR.IsLoadingListStatusEnabled");
        public static bool IsArticleStatusEnabled => AppSettings.GetValue<bool>("DR.IsArticleStatusEnabled");
        /// <summary>
        /// Codes come back exactly as the setting holds them, with no trimming or checking here.
        /// </summary>
        public static string PalletStatusLocation99TransactionTypeCode => AppSettings.GetValue("DR.PalletStatusLocation99TransactionTypeCode");
        public static string PalletStatusProductionTransactionTypeCode => AppSettings.GetValue("DR.PalletStatusProductionTransactionTypeCode");
        public static bool PalletStatusProduceIsSuspended => AppSettings.GetValue<bool>("DR.PalletStatusProduceIsSuspended");

        /// <summary>Transaction type (code) of the pallets split off in quarantine.</summary>
        public static string PalletStatusSplitInQuarantineTransactionTypeCode => AppSettings.GetValue("DR.PalletStatusSplitInQuarantineTransactionTypeCode");

        /// <summary>Transaction type (code) of what the corrugator produces (CombinationStatus).</summary>
        public static string CombinationStatusTransactionTypeCode => AppSettings.GetValue("DR.CombinationStatusTransactionTypeCode");

        /// <summary>Transaction types (codes) of what a machine takes in and puts out (OrderStatus).</summary>
        public static string OrderStatusInputTransactionTypeCode => AppSettings.GetValue("DR.OrderStatusInputTransactionTypeCode");
        /// <summary>
        /// The input and output codes are separate settings, so they may hold the same code or
        /// different ones.
        /// </summary>
        public static string OrderStatusOutputTransactionTypeCode => AppSettings.GetValue("DR.OrderStatusOutputTransactionTypeCode");
    }
}
