/*
 * Operation outcomes as int codes: Success is 0, and every error is negative because its hex form
 * has the top bit set, e.g. 0x80080001 is -2146762495.
 */
namespace ErrorCodes
{
    internal enum ResultCode
    {
        Success = 0,
        ErrorInvalidArgument = -2146762495, // 0x80080001

        ErrorAccessDenied = -2146869223, // 0x80070719

        ErrorTimeout = -2146762486, // 0x8008000A
        ErrorNotFound = -2146762494, // 0x80080002
        ErrorBusy = -2146762490, // 0x80080006
        ErrorAborted = -2146762493, // 0x80080003

        ErrorIO = -2146869244, // 0x800706F4
        ErrorNotSupported = -2146762481, // 0x8008000F

        ErrorAlreadyExists = -2146762484, // 0x8008000C
        ErrorInvalidState = -2146762482, // 0x8008000E
        ErrorProtocol = -2146885613, // 0x800401D3
        ErrorCertificate = -2146885616, // 0x800401D0
        ErrorDisconnected = -2146762487, // 0x80080009
        ErrorOverflow = -2146762483, // 0x8008000D
        ErrorEndOfData = -2146762480, // 0x80080010

        /// <summary>
        /// At -1, Unknown stays apart from Success and from each listed error value.
        /// </summary>
        Unknown = -1,
    }
}
