/*
 * Holds one expression string, set by the constructor and settable afterwards.
 */
namespace Script.Tools
{
	public class SubExpression
	{
		public string Expression { get; set; }

		public SubExpression(string expression)
			=> Expression = expression;
	}
}
