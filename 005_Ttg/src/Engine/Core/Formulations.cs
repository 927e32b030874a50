using Jalbebex.Ttg.BusinessLogicLayer.Models;

namespace Jalbebex.Ttg.Engine.Core
{
    /// <summary>
    /// Die Formulierungen der Bewertungsstufen A bis E (z.B. für Arbeits- und Sozialverhalten), in den Einstellungen gespeichert.
    /// </summary>
    public sealed class Formulations
    {
        private static Formulations instance;

        private Formulations()
        {
            A = (string)Setting.Get("Formulations.A") ?? "verdient besondere Anerkennung";
            B = (string)Setting.Get("Formulations.B") ?? "entspricht den Erwartungen in vollem Umfang";
            C = (string)Setting.Get("Formulations.C") ?? "entspricht den Erwartungen";
            D = (string)Setting.Get("Formulations.D") ?? "entspricht den Erwartungen mit Einschränkungen";
            E = (string)Setting.Get("Formulations.E") ?? "entspricht nicht den Erwartungen";
        }

        public static Formulations Instance
        {
            get { return instance ?? (instance = new Formulations()); }
        }

        public string A { get; set; }

        public string B { get; set; }

        public string C { get; set; }

        public string D { get; set; }

        public string E { get; set; }

        public void Save()
        {
            Setting.Set("Formulations.A", A);
            Setting.Set("Formulations.B", B);
            Setting.Set("Formulations.C", C);
            Setting.Set("Formulations.D", D);
            Setting.Set("Formulations.E", E);
        }
    }
}
