/*
 * Callback signature that receives a TransactionExecutor and returns nothing.
 */
namespace Transactions.Callbacks
{
    using DatabaseTransactions;

    internal delegate void Invoke2(TransactionExecutor transaction);
}
