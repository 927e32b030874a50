using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

using Microsoft.Win32;

using Jalbebex.Ttg.Engine.Extensions;

namespace Jalbebex.Ttg.Engine.Behaviors
{
  /// <summary>
  ///   Erweitert <see cref="TextBox"/> um die Funktion <see cref="TextBoxExtension.AssignExtendedContextMenu(TextBox)"/>.
  /// </summary>
  public sealed class ExtendedPopupMenuBehavior : Behavior<TextBox>
  {
    private bool isInitialized = false;
    private bool isFree = false;

    protected override void OnAttached()
    {
      base.OnAttached();

      Init();
    }

    protected override void OnDetaching()
    {
      Free();

      base.OnDetaching();
    }

    //##########################################################################

    private void AssociatedObjectUnloaded(object sender, RoutedEventArgs args)
    {
      Free();
    }

    //##########################################################################

    private void Init()
    {
      // Runs once per behavior, because nothing resets isInitialized.
      if (isInitialized)
        return;

      AssociatedObject.Unloaded += AssociatedObjectUnloaded;

      // Spell check is not touched at all under an impersonation token.
      if (IsSpellCheckUsable())
      {
        // Dictionary paths pointing to missing files are removed before spell check is enabled.
        if (IsSpellCheckBuggy())
          FixSpellCheck();

        if (AssociatedObject != null)
        {
          // Only when not already enabled, so the extended context menu is assigned once.
          if (!SpellCheck.GetIsEnabled(AssociatedObject))
          {
            SpellCheck.SetIsEnabled(AssociatedObject, true);
            AssociatedObject.AssignExtendedContextMenu();
          }
        }
      }

      isInitialized = true;
    }

    private void Free()
    {
      if (isInitialized && !isFree)
      {
        AssociatedObject.Unloaded -= AssociatedObjectUnloaded;

        isFree = true;
      }
    }

    //##########################################################################

    /// <summary>
    ///   Gibt an, ob die SpellCheck-Komponente im aktuellen Kontext brauchbar ist.
    /// </summary>
    /// <returns>True, wenn sie benutzbar ist, ansonsten false.</returns>
    /// <remarks>
    ///   Windows Server 2012+ mit Impersonation (RDP) sorgen dafür, dass die SpellCheck-Komponenten nicht funktioniert.
    ///   Erkennung des aktuellen Kontexts.
    /// </remarks>
    private static bool IsSpellCheckUsable()
    {
      System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();

      if (identity.ImpersonationLevel == System.Security.Principal.TokenImpersonationLevel.Impersonation)
        return false;

      return true;
    }

    /// <summary>
    ///   Ermittelt, ob die SpellCheck-Komponente durch nicht vorhandene Wörterbücher verseucht ist.
    /// </summary>
    /// <returns>True, wenn die Komponente verseucht und sonst false.</returns>
    /// <remarks>Verseuchte Komponenten verursachen Startprobleme unter SERVICES-Accounts.</remarks>
    private static bool IsSpellCheckBuggy()
    {
      // Reads the 32-bit registry view of the current user. A missing key or value counts as not
      // affected.
      using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
      using (RegistryKey dictionaryKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Spelling\Dictionaries"))
      {
        // The value must be a multi-string. Any other type makes this cast throw.
        string[] paths = (string[])dictionaryKey?.GetValue("_Global_", null);

        if (paths == null)
          return false;

        foreach (string path in paths)
        {
          if (File.Exists(path) == false)
            return true;
        }

        return false;
      }
    }

    /// <summary>
    ///   Bereinigt die Wörterbuch-Pfade, sodass nur noch existierende Pfade im Registry-Key vorhanden sind.
    /// </summary>      
    private static void FixSpellCheck()
    {
      using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
      using (RegistryKey dictionaryKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Spelling\Dictionaries", true))
      {
        string[] paths = (string[])dictionaryKey?.GetValue("_Global_", null);

        if (paths == null)
          return;

        IList<string> correctPaths = new List<string>();

        foreach (string path in paths)
        {
          if (File.Exists(path))
            correctPaths.Add(path);
        }

        // Writes back only the existing paths. If none exist, the value becomes an empty
        // multi-string.
        dictionaryKey.SetValue("_Global_", correctPaths.ToArray(), RegistryValueKind.MultiString);
      }
    }
    //##########################################################################
  }
}
