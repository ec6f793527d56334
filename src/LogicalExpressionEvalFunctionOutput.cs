/// <summary>
/// What the evaluation function of a LogicalExpressionParser returns for one operand: its value and
/// whether the operand could not be evaluated.
/// </summary>
public struct LogicalExpressionEvalFunctionOutput
{
  public bool retValue;
  public bool wasError;
}
