/*
 * Gives scripts read access to the school class, student, subject, rating and text module
 * repositories, each taken from the model type's static Repository when an instance is created.
 */
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;


namespace Jalbebex.Ttg
{

	public class ScriptGlobals
	{

		public ReadOnlyRepository<SchoolClass> SchoolClasses { get; } = SchoolClass.Repository;

		public ReadOnlyRepository<Student> Students { get; } = Student.Repository;

		public ReadOnlyRepository<Subject> Subjects { get; } = Subject.Repository;

		public ReadOnlyRepository<Rating> Ratings { get; } = Rating.Repository;

		public ReadOnlyRepository<TextModule> TextModules { get; } = TextModule.Repository;
	}
	
}
