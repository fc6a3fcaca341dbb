/*
 * Wraps a single System.Type in a settable property.
 */
using System;

namespace Script.Tools
{
	public class ClassOrEnumType
	{
		public Type Type { get; set; }
	}
}
