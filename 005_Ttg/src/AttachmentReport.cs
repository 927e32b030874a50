/*
 * Keeps a student's report attachment: the report layout's editing fields are held as string pairs
 * in Fields and stored per student as a JSON file. Load ensures the layout exists, loads it, and
 * then fills Fields either from the student's file or with an empty entry for each field of a
 * freshly built document. Two weak handlers on the printing system keep both sides in step:
 * EditingFieldChanged copies user edits into Fields, and AfterBuildPages writes Fields back into
 * the fields whenever pages are built. Save writes Fields to the path set by Load, so Load must
 * come first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Reporting;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Newtonsoft.Json;

namespace Jalbebex.Ttg {
    public sealed class AttachmentReport : NonPersistentTemplate {
        /// <summary>
        /// Keys are a field's ID, or, when the ID is blank, the name of the control that owns the
        /// field's brick; values stay strings so the dictionary serializes as flat JSON.
        /// </summary>
        public IDictionary<string, string> Fields { get; } = new Dictionary<string, string>();
        private string dataPath;

        public AttachmentReport() : base(Guid.NewGuid()) {
            // Weak handlers keep the printing system from holding this report alive through its
            // events.
            WeakEventManager<PrintingSystemBase, EditingFieldEventArgs>.AddHandler(UnderlyingReport.PrintingSystem, "EditingFieldChanged", EditingFieldChanged);
            WeakEventManager<PrintingSystemBase, EventArgs>.AddHandler(UnderlyingReport.PrintingSystem, "AfterBuildPages", AfterBuildPages);
            }

        public void Load(Student student) {
            string layoutPath = GetLayoutPath();
            UnderlyingReport.LoadLayout(layoutPath);

            dataPath = GetDataPath(student);
            Fields.Clear();

            if (File.Exists(dataPath)) {
                // Datei besteht
                var data = JsonConvert.DeserializeObject<IDictionary<string, string>>(File.ReadAllText(dataPath));


                // Stored entries are taken as they are; layout fields missing from the file get no
                // entry and are reset to their type's default by AfterBuildPages.
                foreach (var field in data) {
                    if (Fields.ContainsKey(field.Key))
                        {
                        Fields[field.Key] = field.Value;
                        }
                    else {
                        Fields.Add(field.Key, field.Value);
                        }
                    }
                }
            else {
                // Datei nicht erstellt
                UnderlyingReport.CreateDocument();

                foreach (EditingField field in UnderlyingReport.PrintingSystem.EditingFields) {
                    string key = string.IsNullOrWhiteSpace(field.ID) ? field.Brick.BrickOwner.Name : field.ID;
                    // Fields sharing one key get a single entry and therefore a single stored
                    // value.
                    if (!Fields.ContainsKey(key))
                        {
                        Fields.Add(key, string.Empty);
                        }
                    }
                }

            // The single student is wrapped as the data source, so bindings in the layout resolve
            // against that student.
            DataSource = new StudentDataCollection(
                new StudentData(student)
                );
            }

        public void Save() {
            string result = JsonConvert.SerializeObject(this.Fields);

            // dataPath is set only by Load, so calling Save without a prior Load has no target
            // file.
            string directoryPath = Path.GetDirectoryName(dataPath);

            if (!Directory.Exists(directoryPath))
                {
                Directory.CreateDirectory(directoryPath);
                }

            File.WriteAllText(dataPath, result);
            }

        /// <summary>
        /// The layout is used from the dynamic template folder; when missing, the shipped copy from
        /// the static folder is copied there first.
        /// </summary>
        public static string GetLayoutPath() {
            string layoutPath = Path.Combine(Folder.DynamicLabelTemplates, "Anhang zum Zeugnis.repx");

            if (!File.Exists(layoutPath))
                {
                MainData.CopyFile(Path.Combine(RelativeFolder.StaticLabelTemplates, "Anhang zum Zeugnis.repx"), layoutPath);
                }

            return layoutPath;
            }

        private static string GetDataPath(Student student) {
            // One file per student: the student's Id plus the extension .ttga, under Attachments
            // in the dynamic data folder.
            return Path.Combine(Folder.DynamicData, @"Attachments\" + student.Id.ToString() + ".ttga");
            }

        #region Ereignisse
        private void EditingFieldChanged(object sender, EditingFieldEventArgs args) {
            string key = string.IsNullOrWhiteSpace(args.EditingField.ID) ? args.EditingField.Brick.BrickOwner.Name : (args.EditingField.ID);
            // A null EditValue is stored as null, which serializes as a JSON null.
            string value = args.EditingField.EditValue?.ToString();
            
            if (Fields.ContainsKey(key))
                {
                Fields[key] = value;
                }
            else {
                Fields.Add(key, value);
                }
            }

        private void AfterBuildPages(object sender, EventArgs args) {
            foreach (EditingField field in UnderlyingReport.PrintingSystem.EditingFields) {
                string key = string.IsNullOrWhiteSpace(field.ID) ? field.Brick.BrickOwner.Name : field.ID;

                if (Fields.TryGetValue(key, out string value))
                    {
                    // The field's current value supplies the target type; a field whose EditValue
                    // is null has no known type and is left unchanged.
                    Type type = field.EditValue?.GetType();

                    if (type != null)
                        {
                        if (field.EditValue is CheckState)
                            {
                            // "True" and "Checked" map to Checked, anything else to Unchecked;
                            // EditingFieldChanged stores a CheckState via ToString as "Checked" or
                            // "Unchecked".
                            field.EditValue = value == bool.TrueString || value == nameof(CheckState.Checked) ? CheckState.Checked : CheckState.Unchecked;
                            }
                        else {
                            // The stored string is parsed into the field's type; for example "12"
                            // becomes the int 12 when the field held an int.
                            field.EditValue = Convert.ChangeType(value, type);
                            }
                        }
                    }
                else {
                    Type type = field.EditValue?.GetType();

                    if (type != null)
                        {
                        // Fields without a stored entry are reset: value types to their default,
                        // such as 0 or false, and reference types to null.
                        field.EditValue = type.IsValueType ? Activator.CreateInstance(type) : null;
                        }
                    }
                }
            }
        #endregion
        }
    }
