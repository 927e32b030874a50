/*
 * Plain sealed class, not a Payload, holding TemplateId with TemplateCategory and TemplateName
 * strings.
 */
using System;

namespace Jalbebex.Everywhere.Core.Payloads.Models
{
    public sealed class TemplateDescription
    {
        public Guid TemplateId { get; set; }
        public string TemplateCategory { get; set; }
        public string TemplateName { get; set; }
    }
}
