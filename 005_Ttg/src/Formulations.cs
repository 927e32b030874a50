/*
 * Holds the five texts for grades A to E in one instance, created on first use. Each text is read
 * from AppConfig under "Formulations.<letter>", with a built-in default. Setting a property
 * changes only memory until Save writes all five values and persists the configuration.
 */
using Jalbebex.Ttg.Engine.Core;

namespace Jalbebex.Ttg
{
	/// <summary>
	/// Die fünf Formulierungen der Beurteilungsstufen A bis E, in der Programmkonfiguration gespeichert.
	/// </summary>
	public sealed class Formulations
	{
		private static Formulations instance;

		private Formulations()
		{
			A = Load("A", "verdient besondere Anerkennung");
			B = Load("B", "entspricht den Erwartungen in vollem Umfang");
			C = Load("C", "entspricht den Erwartungen");
			D = Load("D", "entspricht den Erwartungen mit Einschränkungen");
			E = Load("E", "entspricht nicht den Erwartungen");
		}

		public static Formulations Instance
		{
			// The configuration is read only when the instance is created; later changes to
			// AppConfig are not reread.
			get { return instance ?? (instance = new Formulations()); }
		}

		public string A { get; set; }

		public string B { get; set; }

		public string C { get; set; }

		public string D { get; set; }

		public string E { get; set; }

		public void Save()
		{
			AppConfig.SetValue("Formulations.A", A);
			AppConfig.SetValue("Formulations.B", B);
			AppConfig.SetValue("Formulations.C", C);
			AppConfig.SetValue("Formulations.D", D);
			AppConfig.SetValue("Formulations.E", E);
			AppConfig.Save();
		}

		private static string Load(string letter, string defaultText)
		{
			// A value that is missing or is not a string falls back to the default text.
			return AppConfig.GetValue("Formulations." + letter) as string ?? defaultText;
		}
	}
}
