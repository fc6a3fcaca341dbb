/*
 * Exception type with the three usual constructors, each passing its message and inner exception
 * to the base.
 */
using System;

namespace Script.Tools
{
	public class ExpressionEvaluatorSecurityException : Exception
	{
		public ExpressionEvaluatorSecurityException() { }
		public ExpressionEvaluatorSecurityException(string message) : base(message) { }
		public ExpressionEvaluatorSecurityException(string message, Exception innerException) : base(message, innerException) { }
	}
}
