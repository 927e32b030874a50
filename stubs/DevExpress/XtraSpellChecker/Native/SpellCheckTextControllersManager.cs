// Stand-in for DevExpress.XtraSpellChecker.Native (DevExpress.SpellChecker.v18.2.Core): which spell-check controller serves which text control.
using System;
using System.Collections.Generic;

namespace DevExpress.XtraSpellChecker.Native
{
    public class SpellCheckTextControllersManager
    {
        private readonly Dictionary<Type, Type> controllers = new Dictionary<Type, Type>();

        public static SpellCheckTextControllersManager Default { get; } = new SpellCheckTextControllersManager();

        public void RegisterClass(Type controlType, Type controllerType)
        {
            // The pair is only stored here; DevExpress uses it to pick the controller for a
            // control type.
            controllers[controlType] = controllerType;
        }
    }
}
