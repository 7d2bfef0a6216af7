/*
 * Command-line entry that loads a DEXi model file and, for each aggregate attribute, prints a
 * header of input names padded to 15 characters, followed by the attribute name. It then runs
 * jRule when the second argument is "j", otherwise DEXRule.
 */
using System;
using System.Xml.Linq;

namespace DEXi
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: dotnet run --project src -- MODEL.dxi [j]");
                return 1;
            }
            XDocument model = XDocument.Load(args[0]);
            bool useJRule = args.Length > 1 && args[1] == "j";
            foreach (XElement element in model.Root.Descendants("ATTRIBUTE"))
            {
                // Descendants reaches nested attributes at any depth. Elements without child
                // attributes or a FUNCTION are skipped.
                if (element.Element("ATTRIBUTE") == null || element.Element("FUNCTION") == null)
                    continue;
                Attribute attribute = new Attribute(element);
                string header = "      ";
                foreach (Attribute input in attribute.Attributes)
                    header += string.Format("{0,-15}", input.Name);
                Console.WriteLine(header + attribute.Name);
                if (useJRule)
                    new jRule(attribute).ComplexRules();
                else
                    new DEXRule(attribute).ComplexRules();
            }
            return 0;
        }
    }
}
