/*
 * Keeps the last class, student, packet, category and group chosen on the pinboard as static state
 * and persists them through AppConfig. Load reads the stored keys and resolves the class and
 * student ids against their repositories; Save writes each value, or removes its key when the
 * value is null. The public setters ignore null, so a value can only become empty through Load,
 * when its key holds null or an id matches no repository entry.
 */
using System;
using System.Linq;

using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.BusinessLogicLayer.Models;

namespace Jalbebex.Ttg {
    /// <summary>
    /// Enthält Methoden für den Umgang mit dem Anschlagbrett.
    /// </summary>
    public static class OldPinboard {
        #region Category
        /// <summary>
        /// Load writes these fields directly, bypassing the setters' null guard, which is the only
        /// way they can become null after being set.
        /// </summary>
        private static SchoolClass lastSchoolClass;
        private static Student lastStudent;
        private static string lastPacket;
        private static string lastCategory;
        private static string lastGroup;

        /// <summary>
        /// Die zuletzt im Anschlagbrett ausgewählte Klasse.
        /// </summary>
        public static SchoolClass LastSchoolClass { 
            get {
                return lastSchoolClass;
                }
            set {
                // Assigning null or the current value leaves the selection unchanged, so a
                // selection cannot be cleared through this property.
                if (lastSchoolClass != value && value != null)
                    {
                    lastSchoolClass = value;
                    }
                }
            }

        /// <summary>
        /// Der zuletzt im Anschlagbrett ausgewählte Schüler.
        /// </summary>
        public static Student LastStudent { 
            get {
                return lastStudent;
                }
            set {
                if (lastStudent != value && value != null)
                    {
                    lastStudent = value;
                    }
                }
            }

        /// <summary>
        /// Das zuletzt im Anschlagbrett ausgewählte Paket.
        /// </summary>
        public static string LastPacket
            {
            get
                {
                return lastPacket;
                }
            set
                {
                // String comparison is by value; an empty string is not null and is accepted.
                if (lastPacket != value && value != null)
                    {
                    lastPacket = value;
                    }
                }
            }

        /// <summary>
        /// Die zuletzt im Anschlagbrett ausgewählte Kategorie.
        /// </summary>
        public static string LastCategory {
            get {
                return lastCategory;
                }
            set {
                if (lastCategory != value && value != null)
                    {
                    lastCategory = value;
                    }
                }
            }

        /// <summary>
        /// Die zuletzt im Anschlagbrett ausgewählte Gruppe.
        /// </summary>
        public static string LastGroup {
            get {
                return lastGroup;
                }
            set {
                if (lastGroup != value && value != null)
                    {
                    lastGroup = value;
                    }
                }
            }
        #endregion
        /// <summary>
        /// Lädt die Eigenschaften des Anschlagbretts.
        /// </summary>
        public static void Load() {
            // The config value is cast to a nullable Guid; an id with no match in the repository
            // gives null through FirstOrDefault.
            Guid? idClass = (Guid?) AppConfig.GetValue("Pinboard.LastSchoolClass");
            lastSchoolClass = idClass == null ? null : SchoolClass.Repository.Where(s => s.Id == idClass).FirstOrDefault();

            Guid? idStudent = (Guid?) AppConfig.GetValue("Pinboard.LastStudent");
            // The student is looked up by its own stored id, without checking it against the
            // loaded class.
            lastStudent = idStudent == null ? null : Student.Repository.Where(s => s.Id == idStudent).FirstOrDefault();

            // A null config value stays null, and the next Save then removes the key.
            lastPacket = (string) AppConfig.GetValue("Pinboard.LastPacket");

            lastCategory  = (string) AppConfig.GetValue("Pinboard.LastCategory");
            lastGroup = (string) AppConfig.GetValue("Pinboard.LastGroup");
            }

        /// <summary>
        /// Speichert die Eigenschaften des Anschlagbretts.
        /// </summary>
        public static void Save() {
            // Each key is handled on its own; removing the key for a null value keeps a stale
            // selection from being restored by the next Load.
            if (LastSchoolClass == null)
                {
                AppConfig.RemoveKey("Pinboard.LastSchoolClass");
                }
            else {
                // Only the Id is stored, and Load resolves it back to an object from the
                // repository.
                AppConfig.SetValue("Pinboard.LastSchoolClass", LastSchoolClass.Id);
                }

            if (LastStudent == null)
                {
                AppConfig.RemoveKey("Pinboard.LastStudent");
                }
            else {
                AppConfig.SetValue("Pinboard.LastStudent", LastStudent.Id);
                }

            if (LastPacket == null)
                {
                AppConfig.RemoveKey("Pinboard.LastPacket");
                }
            else {
                // The strings are stored as they are, with no repository lookup on either side.
                AppConfig.SetValue("Pinboard.LastPacket", LastPacket);
                }

            if (LastCategory == null)
                {
                AppConfig.RemoveKey("Pinboard.LastCategory");
                }
            else {
                AppConfig.SetValue("Pinboard.LastCategory", LastCategory);
            }

            if (LastGroup == null) {
                AppConfig.RemoveKey("Pinboard.LastGroup");
                }
            else {
                AppConfig.SetValue("Pinboard.LastGroup", LastGroup);
                }
            }
        }
    }
