// Stand-in for DevExpress.Compression (DevExpress.Data.v18.2): thrown when an encrypted entry cannot be opened.
using System;

namespace DevExpress.Compression
{
    public class WrongPasswordException : Exception
    {
        public WrongPasswordException() : base("Das Passwort ist falsch.")
        {
        }
    }
}
