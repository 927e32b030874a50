using System;

namespace Jalbebex.Ttg.Framework
{
	public sealed class GenericEventArgs<T> : EventArgs
	{

		public GenericEventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; }
	}
}
