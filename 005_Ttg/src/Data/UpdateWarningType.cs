/*
 * Five update warning kinds, implicitly numbered 0 to 4 in declaration order.
 */
namespace Jalbebex.Ttg.Data
{
    public enum UpdateWarningType
    {
        WindowsXp, 
        WindowsServer2003, 
        WindowsVistaOrServer2008, 
        Windows7OrServer2008R2WithoutServicePack, 
        DotNetLessThan461
    }
}
