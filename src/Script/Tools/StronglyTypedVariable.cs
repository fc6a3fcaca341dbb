/*
 * Pairs an object Value with a separate Type; nothing checks that they agree.
 */
using System;

namespace Script.Tools
{
	public class StronglyTypedVariable
	{
		public Type Type { get; set; }

		public object Value { get; set; }
	}
}
