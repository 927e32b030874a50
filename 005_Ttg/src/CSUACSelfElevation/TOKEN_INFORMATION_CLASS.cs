/*
 * Lists two token information classes with the numbers GetTokenInformation expects.
 */
namespace CSUACSelfElevation
{
    internal enum TOKEN_INFORMATION_CLASS
    {
        TokenElevationType = 18,
        TokenLinkedToken = 19
    }
}
