/*
 * Token elevation types numbered from 1: Default is 1, Full is 2 and Limited is 3.
 */
namespace CSUACSelfElevation
{
    internal enum TOKEN_ELEVATION_TYPE
    {
        TokenElevationTypeDefault = 1,
        TokenElevationTypeFull,
        TokenElevationTypeLimited
    }
}
