namespace Jalbebex.Ttg.ViewModels
{
	/// <summary>
	/// Art, wie ein vorbelegter Text zum vorhandenen Text eines Faches kommt.
	/// </summary>
	public enum TextPresettingMode
	{
		/// <summary>
		/// Members have no explicit values, so reordering them changes their underlying integers.
		/// </summary>
		Append,
		Insert,
		Override
	}
}
