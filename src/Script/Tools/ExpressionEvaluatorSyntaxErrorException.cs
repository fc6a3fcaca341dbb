/*
 * Exception type with the three usual constructors, each passing its message and inner exception
 * to the base.
 */
using System;

namespace Script.Tools
{
	public class ExpressionEvaluatorSyntaxErrorException : Exception
	{
		public ExpressionEvaluatorSyntaxErrorException() { }
		public ExpressionEvaluatorSyntaxErrorException(string message) : base(message) { }
		public ExpressionEvaluatorSyntaxErrorException(string message, Exception innerException) : base(message, innerException) { }
	}
}
