using System;
using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Gizmo.Storage.Entities
{
	public sealed class SchoolEntity : Entity<School>
	{
		/// <summary>Allows azure to instatiate the entity when it is deserialized from the table. DO NOT USE.</summary>
		[Obsolete("Do not call this constructor manually, it is for internal use only.")]
		public SchoolEntity() { }

		/// <summary>
		/// Partition key is the school's State and row key its Number, so one partition holds all
		/// schools of a state.
		/// </summary>
		public SchoolEntity(School school)
			: base
			(
				school,
				school.State,
				school.Number
			)
		{
			if (school == null)
				throw new ArgumentNullException(nameof(school));
		}
	}
}
