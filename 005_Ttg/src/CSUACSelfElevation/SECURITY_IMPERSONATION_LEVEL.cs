/*
 * Lists four impersonation levels, implicitly numbered 0 to 3 in declaration order.
 */
namespace CSUACSelfElevation
{
    public enum SECURITY_IMPERSONATION_LEVEL
    {
        SecurityAnonymous,
        SecurityIdentification,
        SecurityImpersonation,
        SecurityDelegation
    }
}
