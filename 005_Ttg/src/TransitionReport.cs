/*
 * Keeps the values a user types into a per-student report form and stores them as a JSON string
 * dictionary in a file named after the student's Id. Load must run before Save: it loads the
 * layout, sets the data path, refills Fields from that file and binds the student as the data
 * source. After pages are built, stored values are pushed into matching editable fields, and each
 * user edit is copied back into Fields.
 */
using Newtonsoft.Json;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Reporting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Jalbebex.Ttg
{
    public sealed class TransitionReport : NonPersistentTemplate
    {
        private string dataPath;

        public IDictionary<string, string> Fields { get; } = new Dictionary<string, string>();

        public TransitionReport()
            : base(Guid.NewGuid())
        {
            // Attached through WeakEventManager, so the printing system holds only weak references
            // to this instance.
            WeakEventManager<DevExpress.XtraPrinting.PrintingSystemBase, DevExpress.XtraPrinting.EditingFieldEventArgs>.AddHandler(UnderlyingReport.PrintingSystem, "EditingFieldChanged", EditingFieldChanged);
            WeakEventManager<DevExpress.XtraPrinting.PrintingSystemBase, EventArgs>.AddHandler(UnderlyingReport.PrintingSystem, "AfterBuildPages", AfterBuildPages);
        }

        public void Load(Student student)
        {
            string layoutPath = GetLayoutPath();
            UnderlyingReport.LoadLayout(layoutPath);

            dataPath = GetDataPath(student);
            // Cleared so values from a previously loaded student do not carry over when this
            // student has no file.
            Fields.Clear();

            if (File.Exists(dataPath))
            {
                string datasString = File.ReadAllText(dataPath);
                IDictionary<string, string> dataFields = JsonConvert.DeserializeObject<IDictionary<string, string>>(datasString);
                foreach (var field in dataFields)
                {
                    // An existing key is overwritten instead of going through Add, which would
                    // throw on a duplicate key.
                    if (Fields.ContainsKey(field.Key))
                    {
                        Fields[field.Key] = field.Value;
                    }
                    else
                    {
                        Fields.Add(field.Key, field.Value);
                    }
                }
            }

            DataSource = new StudentDataCollection(new BusinessLogicLayer.VirtualModels.StudentData(student, null, null, null, true));
        }

        /// <summary>
        /// Writes to the path set by the most recent Load.
        /// </summary>
        public void Save()
        {
            string datasString = JsonConvert.SerializeObject(Fields);
            string directory = Path.GetDirectoryName(dataPath);

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllText(dataPath, datasString);
        }

        public static string GetLayoutPath()
        {
            // On first use the layout is copied from the static templates; later loads reuse the
            // copy in the dynamic folder.
            string path = Path.Combine(Folder.DynamicLabelTemplates, "Übergangsbogen.repx");

            if (!File.Exists(path))
            {
                MainData.CopyFile(Path.Combine(RelativeFolder.StaticLabelTemplates, "Übergangsbogen.repx"), path, true);
            }

            return path;
        }

        private static string GetDataPath(Student student)
        {
            // For example, Id 42 gives Folder.DynamicData\Transitions\42.ttgt.
            return Path.Combine(Folder.DynamicData, @"Transitions\" + student.Id + ".ttgt");
        }

        private void EditingFieldChanged(object sender, DevExpress.XtraPrinting.EditingFieldEventArgs args)
        {
            // The key is the field ID, or the owning control's name when the ID is blank;
            // AfterBuildPages uses the same rule so the keys match.
            var key = String.IsNullOrWhiteSpace(args.EditingField.ID) ? args.EditingField.Brick.BrickOwner.Name : args.EditingField.ID;
            string value = args.EditingField.EditValue?.ToString();

            if (Fields.ContainsKey(key))
            {
                Fields[key] = value;
            }
            else
            {
                Fields.Add(key, value);
            }
        }

        private void AfterBuildPages(object sender, EventArgs args)
        {
            foreach (var editingField in UnderlyingReport.PrintingSystem.EditingFields)
            {
                var key = String.IsNullOrWhiteSpace(editingField.ID) ? editingField.Brick.BrickOwner.Name : editingField.ID;

                if (Fields.TryGetValue(key, out var value))
                {
                    var valueType = editingField.EditValue?.GetType();

                    if (valueType != null)
                    {
                        // "True" (bool.TrueString) or "Checked" (CheckState's own ToString)
                        // restore Checked; any other string gives Unchecked.
                        if (editingField.EditValue is System.Windows.Forms.CheckState)
                        {
                            editingField.EditValue = value == bool.TrueString || value == "Checked" ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked;
                        }
                        else
                        {
                            // Other types are converted from the stored string; a field whose
                            // EditValue is null is skipped because its type is unknown.
                            editingField.EditValue = Convert.ChangeType(value, valueType);
                        }
                    }
                }
                else
                {
                    var valueType = editingField.EditValue?.GetType();

                    if (valueType != null)
                    {
                        // A field with no stored value is reset to its type's default, e.g. 0 for
                        // int, Unchecked for CheckState, null for string.
                        editingField.EditValue = valueType.IsValueType ? Activator.CreateInstance(valueType) : null;
                    }
                }
            }
        }
    }
}
