/*
 * Pairs a rule object with the type name by which the format table refers to it.
 */
namespace SELVARIA.IDFormatValidity
{
    internal struct RuleInfo
    {
        public RuleInfo(ICheckIdFormat instance, string ruleName)
        {
            Instance = instance;
            RuleName = ruleName;
        }

        public string RuleName { get; }

        public ICheckIdFormat Instance { get; }
    }
}
