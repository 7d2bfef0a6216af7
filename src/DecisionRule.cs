/*
 * A record of one decision rule: its elementaryRule text, target value, and covered and
 * inconsistent flags, all held in public fields.
 */
namespace DEXi
{
    public class DecisionRule
    {
        public string elementaryRule;
        public int target;
        public bool covered;
        public bool inconsistent;

        public DecisionRule(string elementaryRule, int target, bool covered, bool inconsistent)
        {
            this.elementaryRule = elementaryRule;
            this.target = target;
            this.covered = covered;
            this.inconsistent = inconsistent;
        }
    }
}
