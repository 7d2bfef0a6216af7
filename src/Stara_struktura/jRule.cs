/*
 * Builds compact interval rules for one attribute by grouping the encoded table rows by class and
 * printing one box-shaped rule at a time. Each group's per-position minimum is the starting low
 * corner, and each uncovered row of the group serves as a high corner. ScanCombinations pushes the
 * low corner forward until every point of the box is a row of that class. CountAndFind then
 * collects those points and marks them covered, and PrintComplexRules prints them. The
 * elementaryRules field is replaced by each group in turn, so IsRule and IsElementaryRule search
 * only the class being processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DEXi
{
    public class jRule
    {
        private Attribute attribute;
        private List<DecisionRule> elementaryRules;
        /// <summary>
        /// One list per class value, indexed by that value.
        /// </summary>
        private List<List<DecisionRule>> groupedElementaryRules;
        List<List<ComplexRule>> outputComplex;
        private List<string> targets;
        /// <summary>
        /// Per class, the smallest character at each position across that class's rules; empty for
        /// a class with no rules.
        /// </summary>
        private List<string> lowestArguments;
        private string seperateLine;
        int counter;

        public jRule(Attribute attribute)
        {
            this.attribute = attribute;
            elementaryRules = new List<DecisionRule>();
            groupedElementaryRules = new List<List<DecisionRule>>();
            outputComplex = new List<List<ComplexRule>>();
            targets = new List<string>();
            lowestArguments = new List<string>();
            seperateLine = "";
            counter = 1;
        }
        /// <summary>
        /// Grouping needs the rules and the class count, and the lowest arguments need the groups,
        /// so these calls must stay in this order.
        /// </summary>
        public void ComplexRules()
        {
            CreateElementaryRules();            
            AddTargets();
            CreateSeperateLine();
            GroupByTarget();
            FindLowestArguments();
            FindComplexRules();
        }
        /// <summary>
        /// Same encoding as in DEXRule: argument values written one after another, and a row
        /// allowing several classes yields one rule per class.
        /// </summary>
        private void CreateElementaryRules()
        {
            string elementaryRule;
            Rule rule;
            for (int i = 0; i < attribute.RuleCount; i++)
            {
                elementaryRule = "";
                rule = attribute.Rule(i);
                int[] args = attribute.IndexToArgs(i);
                for (int j = 0; j < args.Length; j++)
                {
                    elementaryRule += args[j];
                }
                if (rule.Low.Equals(rule.High))
                    elementaryRules.Add(new DecisionRule(elementaryRule, rule.Low, false,false));
                else
                    for (int k = rule.Low; k <= rule.High; k++)
                        elementaryRules.Add(new DecisionRule(elementaryRule, k, false,true));
            }
        }
        private void AddTargets()
        {
            for (int i = 0; i < attribute.ScaleSize; i++)
                targets.Add("" + i);
        }
        private void CreateSeperateLine()
        {
            for (int i = 0; i <= attribute.AttributeCount - 1; i++)
            {
                seperateLine += "---------------";
            }
            int s = attribute.ScaleValue(0).Length;
            for (int i = 1; i < attribute.ScaleSize; i++)
            {
                if (s < attribute.ScaleValue(i).Length)
                    s = attribute.ScaleValue(i).Length;
            }
            for (int i = 0; i < s+8; i++)
            {
                seperateLine += "-";
            }
        }
        /// <summary>
        /// The group index equals the class value; a class with no rules gets an empty list.
        /// </summary>
        private void GroupByTarget()
        {
            DecisionRule rule;
            for (int j = 0; j < targets.Count; j++)
            {
                List<DecisionRule> tmpElementaryRules = new List<DecisionRule>();
                for (int i = 0; i < elementaryRules.Count; i++)
                {
                    rule = elementaryRules[i];
                    if (rule.target.Equals(j))
                        tmpElementaryRules.Add(rule);
                }
                groupedElementaryRules.Add(tmpElementaryRules);
            }
        }
        /// <summary>
        /// Componentwise minimum by character: rules "12", "21" and "20" give "10".
        /// </summary>
        private void FindLowestArguments()
        {
            for (int i = 0; i < groupedElementaryRules.Count; i++)
            {
                StringBuilder lowestArgs = new StringBuilder();
                string restRulePart = groupedElementaryRules[i].Count > 0 ? groupedElementaryRules[i][0].elementaryRule : "";
                for (int j = 0; j < restRulePart.Length; j++)
                    lowestArgs.Append(restRulePart[j]);
                for (int j = 1; j < groupedElementaryRules[i].Count; j++)
                {
                    restRulePart = groupedElementaryRules[i][j].elementaryRule;
                    for (int k = 0; k < restRulePart.Length; k++)
                    {
                        if (lowestArgs[k] > restRulePart[k])
                            lowestArgs[k] = restRulePart[k];
                    }
                }
                lowestArguments.Add(lowestArgs.ToString());
            }
        }
        /// <summary>
        /// For each class, rules are visited from last to first. Each uncovered rule becomes the
        /// high corner of a box whose low corner starts at the group's lowest arguments.
        /// </summary>
        private void FindComplexRules()
        {
            string rule, lowestArgument, highestArguments;
            string ord = "";
            DecisionRule elementaryRule;
            List<int> combinationsOfRules;
            int numberOfRules, lastState;
            for (int i = 0; i < groupedElementaryRules.Count; i++)
            {
                // After this, IsRule and IsElementaryRule see only this class's rules.
                elementaryRules = groupedElementaryRules[i];
                for (int j = elementaryRules.Count - 1; j >= 0; j--)
                {
                    elementaryRule = elementaryRules[j];
                    rule = elementaryRule.elementaryRule;
                    ord = elementaryRule.target + "";
                    if (!elementaryRule.covered)
                    {
                        highestArguments = rule;
                        lowestArgument = lowestArguments[i];
                        // The list first holds the number of values at each position, giving the
                        // box size and, from its last entry, the period at which the last position
                        // wraps. It is then replaced by the high corner's character codes, which
                        // ScanCombinations and CountAndFind use as carry limits.
                        combinationsOfRules = FindCombinations(lowestArgument, highestArguments);
                        numberOfRules = NumberOfRules(combinationsOfRules);
                        lastState = combinationsOfRules[combinationsOfRules.Count - 1];
                        combinationsOfRules = FixCombinations(highestArguments);
                        // Method 0 returns "0" if some point of the box is not a rule of this
                        // class, and method 1 then moves low to the next point in scan order that
                        // is a rule. Example: low "00", high "12", "01" missing, "02" present: low
                        // becomes "02". The loop ends by the time low equals high, since high is
                        // itself a rule.
                        while (ScanCombinations(lowestArgument, lastState, numberOfRules, combinationsOfRules, 0).Equals("0"))
                        {
                            lowestArgument = ScanCombinations(lowestArgument, lastState, numberOfRules, combinationsOfRules, 1);
                            combinationsOfRules = FindCombinations(lowestArgument, highestArguments);
                            numberOfRules = NumberOfRules(combinationsOfRules);
                            lastState = combinationsOfRules[combinationsOfRules.Count - 1];
                            combinationsOfRules = FixCombinations(highestArguments);
                        }
                        // Every point of the final box is a rule of this class, so all of them are
                        // collected and marked covered.
                        List<string> complexRules = CountAndFind(lowestArgument, lastState, numberOfRules, combinationsOfRules);
                        PrintComplexRules(complexRules, ord, lowestArgument.Length);
                    }
                }
                Console.WriteLine(seperateLine);
            }
        }
        /// <summary>
        /// Values per position: low "02" and high "12" give 2 and 1.
        /// </summary>
        private List<int> FindCombinations(string low, string high)
        {
            List<int> combinations = new List<int>();
            for (int i = 0; i < low.Length; i++)
                combinations.Add(high[i] - low[i] + 1);
            return combinations;
        }
        /// <summary>
        /// Product of the counts, which is the number of points in the box; 2 and 1 give 2.
        /// </summary>
        private int NumberOfRules(List<int> combinations)
        {
            int numberOfRules = 1;
            for (int i = 0; i < combinations.Count; i++)
                numberOfRules *= combinations[i];
            return numberOfRules;
        }
        private List<int> FixCombinations(string high)
        {
            List<int> combinations = new List<int>();
            for (int i = 0; i < high.Length; i++)
                combinations.Add(high[i]);
            return combinations;
        }
        /// <summary>
        /// Visits nr points starting from low in odometer order, raising the last position and
        /// carrying every change steps. Low "00", high "12" gives the order 00, 01, 02, 10, 11, 12.
        /// Method 0 tests every point, while method 1 tests every point after the first. "1" means
        /// the test never returned.
        /// </summary>
        private string ScanCombinations(string low, int change, int nr,
            List<int> combinations, int method)
        {
            StringBuilder tmp = new StringBuilder(low);
            int arg = low.Length - 1;
            int valid = arg;
            for (int i = 1; i <= nr; i++)
            {
                switch (method)
                {
                    case 0:
                        if (!IsRule(tmp.ToString()))
                            return "0";
                        break;
                    case 1:
                        if (IsRule(tmp.ToString()) && i != 1)
                            return tmp.ToString();
                        break;
                    default:
                        break;
                }
                tmp[arg] = (char)(tmp[arg] + 1);
                // The last position has now run through all its values, so a carry is needed.
                if (i % change == 0)
                {
                    // Moving left, positions already at the high corner's character pass the carry
                    // on; the first one below it stops the walk.
                    for (int j = low.Length - 1; j > 0; j--)
                    {
                        if (tmp[j] >= combinations[j])
                            valid = j - 1;
                        else
                            break;
                    }
                    // Positions to the right of the raised one restart from the low corner.
                    tmp[valid] = (char)(tmp[valid] + 1);
                    for (int j = low.Length - 1; j > valid; j--)
                        tmp[j] = low[j];
                }
            }
            return "1";
        }
        private bool IsRule(string rule)
        {
            for (int i = 0; i < elementaryRules.Count; i++)
            {
                string elementary = elementaryRules[i].elementaryRule;
                if (elementary.Equals(rule))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Runs the same odometer walk as ScanCombinations over all nr points and keeps the points
        /// that are rules of this class.
        /// </summary>
        private List<string> CountAndFind(string low, int change, int nr,
            List<int> combinations)
        {
            List<string> complexRules = new List<string>();
            StringBuilder tmp = new StringBuilder(low);
            int arg = low.Length - 1;
            int valid = arg;
            for (int i = 1; i <= nr; i++)
            {
                if (IsElementaryRule(tmp.ToString()))
                    complexRules.Add(tmp.ToString());
                tmp[arg] = (char)(tmp[arg] + 1);
                if (i % change == 0)
                {
                    for (int j = low.Length - 1; j > 0; j--)
                    {
                        if (tmp[j] >= combinations[j])
                            valid = j - 1;
                        else
                            break;
                    }
                    tmp[valid] = (char)(tmp[valid] + 1);
                    for (int j = low.Length - 1; j > valid; j--)
                        tmp[j] = low[j];
                }
            }
            return complexRules;
        }
        /// <summary>
        /// Like IsRule, but it also marks the first matching rule covered so FindComplexRules
        /// builds no further box from it.
        /// </summary>
        private bool IsElementaryRule(string rule)
        {
            for (int i = 0; i < elementaryRules.Count; i++)
            {
                DecisionRule dr = elementaryRules[i];
                if (dr.elementaryRule.Equals(rule))
                {
                    dr.covered = true;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// For each argument position, the distinct digits in that column of the points decide the
        /// text: one digit gives its name, all scale values give "*", and otherwise a bound from
        /// min and max. The b, g and n codes tag lowest, highest and other values. The row goes
        /// into the field, which the local list of the same name hides here.
        /// </summary>
        private void PrintComplexRules(List<string> complexRules, string target, int ruleLength)
        {
            List<string> argsAndTarget = new List<string>();
            List<ComplexRule> outputComplex = new List<ComplexRule>();
            string tmp = "";
            ComplexRule comRule;
            string complexRule = "";
            string toDisplay = "";
            for (int i = 0; i < ruleLength; i++)
            {
                for (int j = 0; j < complexRules.Count; j++)
                {
                    tmp += complexRules[j][i];
                }
                argsAndTarget.Add(tmp);
                tmp = "";
            }
            for (int i = 0; i < argsAndTarget.Count; i++)
            {
                tmp = argsAndTarget[i];
                tmp = new string(tmp.Distinct().ToArray());
                int s = attribute.Attributes[i].ScaleSize;
                // The single-digit case is checked before the full-scale case, so an argument with
                // a one-value scale prints that value's name rather than "*".
                if (tmp.Length == 1)
                {
                    complexRule += attribute.Attributes[i].ScaleValue(Convert.ToInt32(tmp));
                    if (Convert.ToInt32(tmp) == 0)
                        comRule = new ComplexRule(complexRule, "b");
                    else if (Convert.ToInt32(tmp) == attribute.Attributes[i].ScaleSize - 1)
                        comRule = new ComplexRule(complexRule, "g");
                    else
                        comRule = new ComplexRule(complexRule, "n");
                }
                else if (tmp.Length == s)
                {
                    complexRule += "*";
                    comRule = new ComplexRule(complexRule, "n");
                }
                else
                {
                    // Subtracting 48 from the character codes gives values. A minimum of 0 always
                    // prints "<=", so column "012" on a four-valued scale gives "<=" with the name
                    // of value 2.
                    string[] minMax = FindMinMax(tmp);
                    int min = Convert.ToInt32(minMax[0]) - 48;
                    int max = Convert.ToInt32(minMax[1]) - 48;
                    if (min == 0)
                        complexRule = complexRule + "<=" + attribute.Attributes[i].ScaleValue(max);
                    else if (max + 1 == s)
                        complexRule = complexRule + ">=" + attribute.Attributes[i].ScaleValue(min);
                    else
                        complexRule = complexRule + attribute.Attributes[i].ScaleValue(min) + ":" +
                            attribute.Attributes[i].ScaleValue(max);
                    comRule = new ComplexRule(complexRule, "n");
                }
                toDisplay += string.Format("{0,-15}", complexRule);
                complexRule = "";
                outputComplex.Add(comRule);
            }
            // target holds the class as the decimal string built in FindComplexRules, so it is
            // converted back to an index here.
            toDisplay += string.Format("{0,-15}", "|" + attribute.ScaleValue(Convert.ToInt32(target)) + "|");
            if (Convert.ToInt32(target) == 0)
                outputComplex.Add(new ComplexRule(attribute.ScaleValue(Convert.ToInt32(target)), "b"));
            else if (Convert.ToInt32(target) == attribute.ScaleSize - 1)
                outputComplex.Add(new ComplexRule(attribute.ScaleValue(Convert.ToInt32(target)), "g"));
            else
                outputComplex.Add(new ComplexRule(attribute.ScaleValue(Convert.ToInt32(target)), "n"));
            Console.WriteLine(string.Format("{0,-6}", counter + ")") + toDisplay);
            this.outputComplex.Add(outputComplex);
            counter++;
        }
        private string[] FindMinMax(string s)
        {
            int arg;
            int max = arg = s[0];
            int min = arg;
            for (int i = 1; i < s.Length; i++)
            {
                arg = s[i];
                if (arg > max)
                    max = arg;
                if (arg < min)
                    min = arg;
            }
            return new string[] { min + "", max + "" };
        }
    }
}
