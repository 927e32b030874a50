namespace Jalbebex.Ttg.Text.Resources {
    using System;
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Jalbebex.Ttg.Text.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AllDay {
            get {
                return ResourceManager.GetString("AllDay", resourceCulture);
            }
        }
        
        public static string ApplicationShutsDown {
            get {
                return ResourceManager.GetString("ApplicationShutsDown", resourceCulture);
            }
        }
        
        public static string Birthday {
            get {
                return ResourceManager.GetString("Birthday", resourceCulture);
            }
        }
        
        public static string Birthplace {
            get {
                return ResourceManager.GetString("Birthplace", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CanNotExecuteScript {
            get {
                return ResourceManager.GetString("CanNotExecuteScript", resourceCulture);
            }
        }
        
        public static string Category {
            get {
                return ResourceManager.GetString("Category", resourceCulture);
            }
        }
        
        public static string Cell {
            get {
                return ResourceManager.GetString("Cell", resourceCulture);
            }
        }
        
        public static string ClassName {
            get {
                return ResourceManager.GetString("ClassName", resourceCulture);
            }
        }
        
        public static string ClassRequirementHint {
            get {
                return ResourceManager.GetString("ClassRequirementHint", resourceCulture);
            }
        }
        
        public static string ClassYear {
            get {
                return ResourceManager.GetString("ClassYear", resourceCulture);
            }
        }
        
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        public static string Company {
            get {
                return ResourceManager.GetString("Company", resourceCulture);
            }
        }
        
        public static string ConnectionFailed {
            get {
                return ResourceManager.GetString("ConnectionFailed", resourceCulture);
            }
        }
        
        public static string ConnectionFailedDescription {
            get {
                return ResourceManager.GetString("ConnectionFailedDescription", resourceCulture);
            }
        }
        
        public static string ConsultationDate {
            get {
                return ResourceManager.GetString("ConsultationDate", resourceCulture);
            }
        }
        
        public static string ConsultationTime {
            get {
                return ResourceManager.GetString("ConsultationTime", resourceCulture);
            }
        }
        
        public static string Create {
            get {
                return ResourceManager.GetString("Create", resourceCulture);
            }
        }
        
        public static string CreateClassQuestion {
            get {
                return ResourceManager.GetString("CreateClassQuestion", resourceCulture);
            }
        }
        
        public static string DatabaseNotFound {
            get {
                return ResourceManager.GetString("DatabaseNotFound", resourceCulture);
            }
        }
        
        public static string DemoText {
            get {
                return ResourceManager.GetString("DemoText", resourceCulture);
            }
        }
        
        public static string Denomination {
            get {
                return ResourceManager.GetString("Denomination", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string DoNotCreate {
            get {
                return ResourceManager.GetString("DoNotCreate", resourceCulture);
            }
        }
        
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        public static string End {
            get {
                return ResourceManager.GetString("End", resourceCulture);
            }
        }
        
        public static string ErrorReportSendFailed {
            get {
                return ResourceManager.GetString("ErrorReportSendFailed", resourceCulture);
            }
        }
        
        public static string ErrorRetry {
            get {
                return ResourceManager.GetString("ErrorRetry", resourceCulture);
            }
        }
        
        public static string Female {
            get {
                return ResourceManager.GetString("Female", resourceCulture);
            }
        }
        
        public static string FirstName {
            get {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }
        
        public static string Gender {
            get {
                return ResourceManager.GetString("Gender", resourceCulture);
            }
        }
        
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        public static string Id {
            get {
                return ResourceManager.GetString("Id", resourceCulture);
            }
        }
        
        public static string Ignore {
            get {
                return ResourceManager.GetString("Ignore", resourceCulture);
            }
        }
        
        public static string Label {
            get {
                return ResourceManager.GetString("Label", resourceCulture);
            }
        }
        
        public static string LastName {
            get {
                return ResourceManager.GetString("LastName", resourceCulture);
            }
        }
        
        public static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }
        
        public static string Male {
            get {
                return ResourceManager.GetString("Male", resourceCulture);
            }
        }
        
        public static string Nationality {
            get {
                return ResourceManager.GetString("Nationality", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string Note {
            get {
                return ResourceManager.GetString("Note", resourceCulture);
            }
        }
        
        public static string NoUpdate {
            get {
                return ResourceManager.GetString("NoUpdate", resourceCulture);
            }
        }
        
        public static string Number {
            get {
                return ResourceManager.GetString("Number", resourceCulture);
            }
        }
        
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        public static string Packet {
            get {
                return ResourceManager.GetString("Packet", resourceCulture);
            }
        }
        
        public static string PathNotValid {
            get {
                return ResourceManager.GetString("PathNotValid", resourceCulture);
            }
        }
        
        public static string Place {
            get {
                return ResourceManager.GetString("Place", resourceCulture);
            }
        }
        
        public static string PrintPreview {
            get {
                return ResourceManager.GetString("PrintPreview", resourceCulture);
            }
        }
        
        public static string ProperName {
            get {
                return ResourceManager.GetString("ProperName", resourceCulture);
            }
        }
        
        public static string Reason {
            get {
                return ResourceManager.GetString("Reason", resourceCulture);
            }
        }
        
        public static string Recommendation {
            get {
                return ResourceManager.GetString("Recommendation", resourceCulture);
            }
        }
        
        public static string RecurrenceInfo {
            get {
                return ResourceManager.GetString("RecurrenceInfo", resourceCulture);
            }
        }
        
        public static string ReminderInfo {
            get {
                return ResourceManager.GetString("ReminderInfo", resourceCulture);
            }
        }
        
        public static string Request {
            get {
                return ResourceManager.GetString("Request", resourceCulture);
            }
        }
        
        public static string RequestFailure {
            get {
                return ResourceManager.GetString("RequestFailure", resourceCulture);
            }
        }
        
        public static string Retry {
            get {
                return ResourceManager.GetString("Retry", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string ScriptHasErrors {
            get {
                return ResourceManager.GetString("ScriptHasErrors", resourceCulture);
            }
        }
        
        public static string ScriptMissingDefinition {
            get {
                return ResourceManager.GetString("ScriptMissingDefinition", resourceCulture);
            }
        }
        
        public static string ServerInvalidResponse {
            get {
                return ResourceManager.GetString("ServerInvalidResponse", resourceCulture);
            }
        }
        
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        public static string Street {
            get {
                return ResourceManager.GetString("Street", resourceCulture);
            }
        }
        
        public static string Subject {
            get {
                return ResourceManager.GetString("Subject", resourceCulture);
            }
        }
        
        public static string TargetSchool {
            get {
                return ResourceManager.GetString("TargetSchool", resourceCulture);
            }
        }
        
        public static string Teacher {
            get {
                return ResourceManager.GetString("Teacher", resourceCulture);
            }
        }
        
        public static string TeacherAbbreviation {
            get {
                return ResourceManager.GetString("TeacherAbbreviation", resourceCulture);
            }
        }
        
        public static string Telephone {
            get {
                return ResourceManager.GetString("Telephone", resourceCulture);
            }
        }
        
        public static string Text {
            get {
                return ResourceManager.GetString("Text", resourceCulture);
            }
        }
        
        public static string Trend {
            get {
                return ResourceManager.GetString("Trend", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        public static string UpdateAvailable {
            get {
                return ResourceManager.GetString("UpdateAvailable", resourceCulture);
            }
        }
        
        public static string ValueMustBeNumber {
            get {
                return ResourceManager.GetString("ValueMustBeNumber", resourceCulture);
            }
        }
        
        public static string ValueMustNotBeEmpty {
            get {
                return ResourceManager.GetString("ValueMustNotBeEmpty", resourceCulture);
            }
        }
        
        public static string ValueMustNotBeNull {
            get {
                return ResourceManager.GetString("ValueMustNotBeNull", resourceCulture);
            }
        }
        
        public static string XmlElementMissing {
            get {
                return ResourceManager.GetString("XmlElementMissing", resourceCulture);
            }
        }
        
        public static string XmlRootMissing {
            get {
                return ResourceManager.GetString("XmlRootMissing", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string ZipCode {
            get {
                return ResourceManager.GetString("ZipCode", resourceCulture);
            }
        }
    }
}
