namespace Jalbebex.Ttg.Engine.Services
{
    /// <summary>
    /// Liefert die Angaben zur Installation, die ein Fehlerbericht mitsendet.
    /// </summary>
    public interface IErrorReportingService
    {
        string GetSchoolNumber();

        string GetSchoolName();

        /// <summary>
        /// Der Pfad der Teamwork-Identität oder <b>null</b>, wenn das Programm ohne Teamwork läuft.
        /// </summary>
        string GetTeamworkIdentityPath();
    }
}
