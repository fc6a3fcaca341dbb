/*
 * Three options with default numbering 0 to 2, listed in declaration order.
 */
namespace Script.Tools
{
	public enum OptionOnNoReturnKeywordFoundInScriptAction
	{
		ReturnAutomaticallyLastEvaluatedExpression,
		ReturnNull,
		ThrowSyntaxException,
	}
}
