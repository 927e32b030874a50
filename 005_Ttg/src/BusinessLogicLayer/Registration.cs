namespace Jalbebex.Ttg.Framework
{
    /// <summary>Verwaltet die Lizenz der Installation.</summary>
    public static partial class Registration
    {
        private static License currentLicense;

        /// <summary>Gibt die aktuelle Lizenz zurück, oder null, wenn die Installation nicht registriert ist.</summary>
        public static License GetCurrentLicense()
        {
            return currentLicense;
        }
    }
}
