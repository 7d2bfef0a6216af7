/*
 * Builds compact interval rules for one attribute from its decision table and prints them to the
 * console, one block per class value. ComplexRules encodes each table row as a digit string with
 * its class. For each class it then seeds a box at every uncovered row of that class and grows it
 * in Cover while CoveringClass accepts it. FixComplexRules then folds boxes into the wider boxes
 * that contain them, and DisplayComplexRules prints each remaining box. The target field and
 * boundComplexRules are reset for each class, while covered flags on the shared DecisionRule
 * objects persist across classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DEXi
{
    public class DEXRule
    {
        private Attribute attribute;
        private List<DecisionRule> elementaryRules;
        /// <summary>
        /// Snapshot of elementaryRules taken by FixInconsistent; it is only ever appended to, so
        /// each later call also sees rules saved by earlier calls.
        /// </summary>
        private List<DecisionRule> tmpElementaryRules;
        private List<DecisionRule> targetedElementaryRules;
        /// <summary>
        /// Per child attribute, the highest scale index as a string; Cover reads only its first
        /// character as that position's upper bound.
        /// </summary>
        private List<string> arguments;
        /// <summary>
        /// Boxes accepted for the current class, each stored as the low corner string followed by
        /// the high corner string, so each entry is twice rulelength long.
        /// </summary>
        private List<string> boundComplexRules;
        private List<string> fixedComplexRules;
        private List<string> complexRules;
        private List<List<ComplexRule>> outputComplex;
        private int target;
        private int rulelength;
        private int counter;
        private string seperateLine;
        private bool inconsistent;
        /// <summary>
        /// Scratch buffer shared by the recursive Cover calls; each use clears it, refills it and
        /// turns it into a string before recursing, so nesting does not disturb it.
        /// </summary>
        private StringBuilder boundMod;

        public DEXRule(Attribute a)
        {
            attribute = a;
            elementaryRules = new List<DecisionRule>();
            tmpElementaryRules = new List<DecisionRule>();
            targetedElementaryRules = new List<DecisionRule>();
            arguments = new List<string>();
            boundComplexRules = new List<string>();
            fixedComplexRules = new List<string>();
            complexRules = new List<string>();
            outputComplex = new List<List<ComplexRule>>();
            seperateLine = "";
            counter = 1;
            inconsistent = false;
            boundMod = new StringBuilder();
        }

        /// <summary>
        /// Cover needs rulelength and arguments, and the elementary rules must exist before any
        /// class is processed. Each loop pass then handles one class value, from 0 to ScaleSize -
        /// 1, and prints its rules and a separator.
        /// </summary>
        public void ComplexRules()
        {
            rulelength = attribute.IndexToArgs(0).Length;
            CreateSeperateLine();
            AddArgumentScale();
            CreateElementaryRules();
            for (int i = 0; i < attribute.ScaleSize; i++)
            {
                target = i;
                if (inconsistent)
                    FixInconsistent();
                AddTargetedRules(target);
                GenerateComplexRules();
                FixComplexRules();
                Console.WriteLine(seperateLine);
                // These two lists are cleared so one class's seeds and boxes do not leak into the
                // next; the covered flags on the rules are not reset.
                targetedElementaryRules.Clear();
                boundComplexRules.Clear();
            }
        }
        /// <summary>
        /// Rebuilds elementaryRules for the current class. A rule stays if it came from a
        /// single-class row, if its class is the current one, or if no saved copy with the same
        /// argument string has the current class. A row allowing classes 1 to 2 therefore keeps
        /// only its class-1 copy while class 1 is processed, so CoveringClass does not treat that
        /// row as foreign.
        /// </summary>
        private void FixInconsistent()
        {
            foreach (DecisionRule d in elementaryRules)
                tmpElementaryRules.Add(d);
            elementaryRules.Clear();
            foreach (DecisionRule d in tmpElementaryRules)
            {
                if (!d.inconsistent || d.target == target
                    || !tmpElementaryRules.Exists(r => r.elementaryRule == d.elementaryRule && r.target == target))
                    elementaryRules.Add(d);
            }
        }
        /// <summary>
        /// Each uncovered rule of the current class seeds a one-point box whose corners are both
        /// the rule itself. Cover marks rules that become box corners as covered, so such rules
        /// seed no further box.
        /// </summary>
        private void GenerateComplexRules()
        {
            foreach (DecisionRule rule in targetedElementaryRules)
            {
                if (!rule.covered)
                {
                    rule.covered = true;
                    Cover(rule.elementaryRule, rule.elementaryRule);
                }
            }
        }
        /// <summary>
        /// For each box not yet marked, every box lying inside it (itself included) is marked and
        /// has its corners collected, and the group is printed as one rule. Cover appends a box
        /// only after the boxes grown from it, so enlarged boxes come earlier in the list and
        /// absorb the smaller boxes they contain.
        /// </summary>
        public void FixComplexRules()
        {
            string complexRule, low, high, lowArgs, highArgs;
            bool foundGoodRule = false;
            List<DecisionRule> newComplexRules = new List<DecisionRule>();
            for (int i = 0; i < boundComplexRules.Count; i++)
                newComplexRules.Add(new DecisionRule(boundComplexRules[i], -1, false, false));
            for (int i = 0; i < newComplexRules.Count; i++)
            {
                if (!newComplexRules[i].covered)
                {
                    complexRule = newComplexRules[i].elementaryRule;
                    low = complexRule.Substring(0, rulelength);
                    high = complexRule.Substring(rulelength, rulelength);
                    for (int j = 0; j < newComplexRules.Count; j++)
                    {
                        foundGoodRule = false;
                        complexRule = boundComplexRules[j];
                        lowArgs = complexRule.Substring(0, rulelength);
                        highArgs = complexRule.Substring(rulelength, rulelength);
                        for (int k = 0; k < rulelength; k++)
                        {
                            // Box j lies inside box i when, at every position, its low is not
                            // below i's low and its high is not above i's high. Example: "1022"
                            // (low "10", high "22") lies inside "0022" because 1≥0, 0≥0, 2≤2 and
                            // 2≤2.
                            if (lowArgs[k] >= low[k] && highArgs[k] <= high[k])
                                foundGoodRule = true;
                            else
                            {
                                foundGoodRule = false;
                                break;
                            }
                        }
                        if (foundGoodRule)
                        {
                            newComplexRules[j].covered = true;
                            fixedComplexRules.Add(low);
                            fixedComplexRules.Add(lowArgs);
                            fixedComplexRules.Add(high);
                            fixedComplexRules.Add(highArgs);
                        }
                    }
                    fixedComplexRules = fixedComplexRules.Distinct().ToList();
                    DisplayComplexRules();
                    fixedComplexRules.Clear();
                }
            }
        }
        /// <summary>
        /// Grows the box [low, high] one step at a time. A box that is already recorded is skipped,
        /// and a box rejected by CoveringClass ends that branch. Otherwise Cover recurses once for
        /// each upper bound it can raise by one and once for each lower bound it can lower by one,
        /// then records the box. Example with two three-valued arguments: from "11"–"11" it tries
        /// the highs "21" and "12" and the lows "01" and "10".
        /// </summary>
        private void Cover(string low, string high)
        {
            if (boundComplexRules.IndexOf(low + high) < 0)
            {
                bool goodClass = CoveringClass(low, high);
                if (!goodClass)
                    return;
                Found(low);
                Found(high);
                for (int i = 0; i < rulelength; i++)
                {
                    // A negative difference means this position is still below the highest value
                    // of its argument's scale.
                    if (high[i] - arguments[i][0] < 0)
                    {
                        boundMod.Clear();
                        boundMod.Append(high);
                        boundMod[i] = (char)(high[i] + 1);
                        Cover(low, boundMod.ToString());
                    }
                }
                for (int i = 0; i < rulelength; i++)
                {
                    if ((low[i] - 0x30) > 0)
                    {
                        boundMod.Clear();
                        boundMod.Append(low);
                        boundMod[i] = (char)(low[i] - 1);
                        Cover(boundMod.ToString(), high);
                    }
                }
                // Because the box is recorded after the recursion, every box grown from it enters
                // the list first.
                boundComplexRules.Add(low + high);
            }
        }
        /// <summary>
        /// Accepts a box only if it holds at least one rule of the current class and no rule of
        /// another class. A rule is inside when each of its characters lies between the corners'
        /// characters. The first foreign rule ends the scan with false, and a box holding no rules
        /// is rejected too.
        /// </summary>
        private bool CoveringClass(string low, string high)
        {
            string elementaryRule = "";
            bool goodRule = false;
            bool goodClass = false;
            foreach (DecisionRule rule in elementaryRules)
            {
                goodRule = true;
                elementaryRule = rule.elementaryRule;
                for (int i = 0; i < elementaryRule.Length; i++)
                {
                    if (elementaryRule[i] < low[i] || elementaryRule[i] > high[i])
                    {
                        goodRule = false;
                        break;
                    }
                }
                if (goodRule && rule.target == target)
                    goodClass = true;
                else if (goodRule && rule.target != target)
                {
                    goodClass = false;
                    return goodClass;
                }
            }
            return goodClass;
        }
        /// <summary>
        /// Marks the current class's rules whose argument string equals this corner, so
        /// GenerateComplexRules will not seed from them.
        /// </summary>
        private void Found(string rule)
        {
            foreach (DecisionRule elementaryRule in targetedElementaryRules)
                if (!elementaryRule.covered && elementaryRule.elementaryRule.Equals(rule))
                    elementaryRule.covered = true;
        }
        private void AddArgumentScale()
        {
            foreach (Attribute a in attribute.Attributes)
                arguments.Add(Convert.ToString(a.ScaleSize - 1));
        }
        private void AddTargetedRules(int target)
        {
            foreach (DecisionRule elementaryRule in elementaryRules)
                if (elementaryRule.target.Equals(target))
                    targetedElementaryRules.Add(elementaryRule);
        }
        /// <summary>
        /// Encodes each row by concatenating its argument values, so values 2, 0 and 1 become
        /// "201". A row whose Low and High differ yields one rule per class in that range and
        /// raises the inconsistent flag, which makes ComplexRules filter the list for each class.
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
                    elementaryRules.Add(new DecisionRule(elementaryRule, rule.Low,
                        false, false));
                else
                {
                    inconsistent = true;
                    for (int k = rule.Low; k <= rule.High; k++)
                        elementaryRules.Add(new DecisionRule(elementaryRule, k,
                            false, true));
                }
            }
        }
        private void ShowElementaryRules()
        {
            foreach (DecisionRule elementaryRule in elementaryRules)
            {
                Console.WriteLine(elementaryRule.elementaryRule + " " + elementaryRule.target);
            }
        }
        /// <summary>
        /// For each argument position, the distinct digits in that column of the collected corners
        /// decide the text. If the digit count equals the scale size the text is "*", a single
        /// digit gives that value's name, and several digits give a bound. The "b" and "g" codes
        /// tag the lowest and highest scale value and "n" tags any other value; the class is tagged
        /// the same way.
        /// </summary>
        private void DisplayComplexRules()
        {
            string complexRule;
            string toDisplay = "";
            List<string> tmpComplexRules = new List<string>();
            List<ComplexRule> outputComplexRule = new List<ComplexRule>();
            for (int i = 0; i < rulelength; i++)
            {
                complexRule = "";
                ComplexRule dispComRule;
                for (int j = 0; j < fixedComplexRules.Count; j++)
                {
                    complexRule += fixedComplexRules[j][i];
                }
                complexRule = new string(complexRule.Distinct().ToArray());
                if (complexRule.Length == attribute.Attributes[i].ScaleSize)
                {
                    complexRule = "*";
                    dispComRule = new ComplexRule(complexRule, "n");
                }
                else if (complexRule.Length == 1)
                {
                    int arg = Convert.ToInt32(complexRule);
                    complexRule = attribute.Attributes[i].ScaleValue(Convert.ToInt32(complexRule));
                    if (arg == 0)
                        dispComRule = new ComplexRule(complexRule, "b");
                    else if (arg == attribute.Attributes[i].ScaleSize - 1)
                        dispComRule = new ComplexRule(complexRule, "g");
                    else
                        dispComRule = new ComplexRule(complexRule, "n");
                }
                else
                {
                    // FindMinMax returns character codes, so 0x30 is subtracted: column "12" gives
                    // codes 49 and 50, hence min 1 and max 2.
                    string[] minMax = FindMinMax(complexRule);
                    int min = Convert.ToInt32(minMax[0]) - 0x30;
                    int max = Convert.ToInt32(minMax[1]) - 0x30;
                    // With a three-valued argument and column "02", max 2 is not below 2, so the
                    // next branch prints ">=" with the name of value 0.
                    if (min == 0 && max < attribute.Attributes[i].ScaleSize - 1)
                        complexRule = "<=" + attribute.Attributes[i].ScaleValue(max);
                    else if (max == attribute.Attributes[i].ScaleSize - 1)
                        complexRule = ">=" + attribute.Attributes[i].ScaleValue(min);
                    else
                        complexRule = attribute.Attributes[i].ScaleValue(min) + ":" + attribute.Attributes[i].ScaleValue(max);
                    dispComRule = new ComplexRule(complexRule, "n");
                }
                toDisplay += string.Format("{0,-15}", complexRule);
                outputComplexRule.Add(dispComRule);
            }
            toDisplay += string.Format("{0,-5}", "|" + attribute.ScaleValue(target) + "|");
            if (target == 0)
                outputComplexRule.Add(new ComplexRule(attribute.ScaleValue(target), "b"));
            else if (target == attribute.ScaleSize - 1)
                outputComplexRule.Add(new ComplexRule(attribute.ScaleValue(target), "g"));
            else
                outputComplexRule.Add(new ComplexRule(attribute.ScaleValue(target), "n"));
            Console.WriteLine(string.Format("{0,-6}", counter + ") ") + toDisplay);
            outputComplex.Add(outputComplexRule);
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
            return new string[] { min.ToString(), max.ToString() };
        }
        /// <summary>
        /// Fifteen dashes per AttributeCount, plus the longest class name's length plus eight.
        /// </summary>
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
            for (int i = 0; i < s + 8; i++)
            {
                seperateLine += "-";
            }
        }
    }
}
