using System;

namespace Jalbebex.Ttg.Framework
{
	/// <summary>Stellt Informationen über die Registrierung im Programm bereit.</summary>
	[Serializable]
	public sealed class RegistrationInfo
	{
		/// <summary>Gibt die Schulnummer der aktuellen Registrierung zurück oder legt die Schulnummer fest.</summary>
		public string SchoolNumber { get; set; }

		/// <summary>Gibt den Registrierungsschlüssel der aktuellen Registrierung zurück oder legt den Registerungsschlüssel fest.</summary>
		public string RegistrationKey { get; set; }

		/// <summary>Gibt die Lizenz als Kodierungsstring zurück.</summary>
		public string LicenseData { get; set; }
	}
}
