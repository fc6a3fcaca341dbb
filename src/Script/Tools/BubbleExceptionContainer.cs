/*
 * Wraps a single Exception in a settable property.
 */
using System;

namespace Script.Tools
{
	public class BubbleExceptionContainer
	{
		public Exception Exception { get; set; }
	}
}
