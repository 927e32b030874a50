/*
 * Holds a school record; SchoolEntity uses State as partition key and Number as row key, so State
 * must not be null, since Entity rejects a null partition key, while SchoolId is only a column.
 */
using System;

namespace Jalbebex.Gizmo.Storage.Models
{
	public sealed class School
	{
		/// <summary>Primary key component.</summary>
		public Guid? SchoolId { get; set; }

		/// <summary>Secondary key component.</summary>
		public string State { get; set; }

		/// <summary>Secondary key component.</summary>
		public string Number { get; set; }

		public string Type { get; set; }

		public string Name { get; set; }

		public string Email { get; set; }

		public int? ApproxStudentCount { get; set; }

		public bool? HasActiveSubscription { get; set; }

		public bool? HasReportModule { get; set; }

		public bool? HasProgressionModule { get; set; }

		public bool? HasScoreModule { get; set; }

		public bool? HasTeamworkModule { get; set; }

		/// <summary>
		/// Obsolete but still public, so Entity keeps reading and writing these as columns.
		/// </summary>
		[Obsolete("This module is not acquirable anymore. Use this for downward compatibility only.")]
		public bool? HasDocumentationModule { get; set; }

		[Obsolete("This module is not acquirable anymore. Use this for downward compatibility only.")]
		public bool? HasCareerModule { get; set; }

		public int? InsiderLevel { get; set; }

		public DateTime? Created { get; set; }
	}
}
