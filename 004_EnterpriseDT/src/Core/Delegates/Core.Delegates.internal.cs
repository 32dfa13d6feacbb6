/*
 * Signature for reporting whether an operation succeeded, along with any exception.
 */
namespace Core.Delegates
{
    using System;

    internal delegate void OperationCompleted(bool success, Exception exception);
}
