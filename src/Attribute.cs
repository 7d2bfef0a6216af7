/*
 * Parses one XML ATTRIBUTE element into a tree. The tree holds the element's name, child
 * attributes built recursively, its scale value names and, when a FUNCTION element exists, one
 * Rule per table entry. IndexToArgs turns a flat table position into one scale index per child.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace DEXi
{
    public class Attribute
    {
        private string name;
        private List<Attribute> attributes;
        private List<string> scaleValues;
        private List<Rule> rules;

        public Attribute(XElement element)
        {
            name = element.Element("NAME").Value;
            attributes = new List<Attribute>();
            foreach (XElement input in element.Elements("ATTRIBUTE"))
                attributes.Add(new Attribute(input));
            scaleValues = new List<string>();
            foreach (XElement value in element.Element("SCALE").Elements("SCALEVALUE"))
                scaleValues.Add(value.Element("NAME").Value);
            rules = new List<Rule>();
            XElement function = element.Element("FUNCTION");
            if (function == null)
                return;
            string low = function.Element("LOW").Value;
            XElement highElement = function.Element("HIGH");
            string high = highElement == null ? low : highElement.Value;
            // Each character of LOW, and of HIGH when present, is read as one digit, so values
            // stay 0 to 9. With LOW "021" and no HIGH, the rules are (0,0), (2,2), (1,1).
            for (int i = 0; i < low.Length; i++)
                rules.Add(new Rule(low[i] - '0', high[i] - '0'));
        }

        public string Name
        {
            get { return name; }
        }

        public List<Attribute> Attributes
        {
            get { return attributes; }
        }

        public int AttributeCount
        {
            get { return attributes.Count; }
        }

        public int ScaleSize
        {
            get { return scaleValues.Count; }
        }

        public int RuleCount
        {
            get { return rules.Count; }
        }

        public string ScaleValue(int index)
        {
            return scaleValues[index];
        }

        public Rule Rule(int index)
        {
            return rules[index];
        }

        public int[] IndexToArgs(int index)
        {
            int[] args = new int[attributes.Count];
            // This decodes a mixed-radix number with the last child varying fastest. With child
            // scale sizes 3 and 2, index 5 gives args[1] = 5 % 2 = 1, leaving index 2, so args[0]
            // = 2.
            for (int i = attributes.Count - 1; i >= 0; i--)
            {
                args[i] = index % attributes[i].ScaleSize;
                index /= attributes[i].ScaleSize;
            }
            return args;
        }
    }
}
