/*
 * Error code strings sent in the x-s-error-code header; each value equals its field name. They
 * fall into groups for timestamp, identity and account state, permission, signature and replay
 * data, request body, parameters, missing entities and conflicts. The matching result classes send
 * 403 for account and signature codes, 404 for sheet, template and sheet result lookups, 409 for
 * conflicts and 400 for the rest. Note that SchoolNotFound maps to 400 and AccountNotFound to 403.
 */
namespace Jalbebex.Gizmo.Web.Results
{
    public static class ErrorCodes
    {
        /// <summary>
        /// The fields are static readonly rather than const, so they cannot serve as switch case
        /// labels or attribute arguments.
        /// </summary>
        public static readonly string InvalidTimestamp = "InvalidTimestamp";

        public static readonly string MissingIdentity = "MissingIdentity";
        public static readonly string AccountTypeNotSet = "AccountTypeNotSet";
        public static readonly string AccountBlocked = "AccountBlocked";

        public static readonly string AccountTypeNotSufficient = "AccountTypeNotSufficient";

        public static readonly string MissingSignature = "MissingSignature";
        public static readonly string InvalidSignature = "InvalidSignature";
        public static readonly string MissingSaltOrNonce = "MissingSaltOrNonce";
        public static readonly string InvalidSaltOrNonce = "InvalidSaltOrNonce";

        public static readonly string InvalidJsonContent = "InvalidJsonContent";
        public static readonly string InvalidPayload = "InvalidPayload";

        public static readonly string MissingParameter = "MissingParameter";
        public static readonly string InvalidParameter = "InvalidParameter";

        public static readonly string SchoolNotFound = "SchoolNotFound";
        public static readonly string AccountNotFound = "AccountNotFound";
        public static readonly string SheetNotFound = "SheetNotFound";
        public static readonly string TemplateNotFound = "TemplateNotFound";
        public static readonly string SheetResultNotFound = "SheetResultNotFound";

        public static readonly string UserNameAlreadyTaken = "UserNameAlreadyTaken";
        public static readonly string SheetNameAlreadyTaken = "SheetNameAlreadyTaken";
        public static readonly string TemplateNameAlreadyTaken = "TemplateNameAlreadyTaken";
        public static readonly string SheetResultAlreadyExists = "SheetResultAlreadyExists";
    }
}
