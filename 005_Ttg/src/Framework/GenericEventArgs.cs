/*
 * Lets events carry a single value of any type through one generic argument class.
 */
using System;

namespace Jalbebex.Ttg.Framework
{
	public delegate void GenericEventHandler<T>(object sender, GenericEventArgs<T> args);

	public sealed class GenericEventArgs<T> : EventArgs
	{

		public GenericEventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; }
	}
}
