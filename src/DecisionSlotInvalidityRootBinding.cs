/*
 * Root binding that holds a single DecisionValidity value.
 */
using ZALVETIA.Essentials;
using static DecisionHandler;

public class DecisionSlotInvalidityRootBinding : RootBinding<DecisionValidity>
{
}
