using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DEXi.Tests
{
    /// <summary>
    /// These tests swap Console.Out and Console.Error globally, so parallel runs are disabled.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void DEXRulePrintsComplexRulesOfEveryAggregateAttribute()
        {
            Assert.Equal(new string[]
            {
                "1)    <=some         fail           |poor|",
                "------------------------------------------",
                "2)    <=some         pass           |fair|",
                "3)    much           fail           |fair|",
                "------------------------------------------",
                "4)    much           pass           |good|",
                "------------------------------------------"
            }, SkillsRules("candidate.dxi"));
        }

        [Fact]
        public void JRulePrintsComplexRulesWhenChosen()
        {
            Assert.Equal(new string[]
            {
                "1)    <=some         fail           |poor|",
                "------------------------------------------",
                "2)    much           fail           |fair|",
                "3)    <=some         pass           |fair|",
                "------------------------------------------",
                "4)    much           pass           |good|",
                "------------------------------------------"
            }, SkillsRules("candidate.dxi", "j"));
        }

        [Fact]
        public void DEXRulePrintsNoRuleOverAnIntervalThatExcludesItsValue()
        {
            // Row 3 (fast, low) spans 0..1. It is listed under bad and ok but not good.
            List<string> lines = RunModel("<ATTRIBUTE><NAME>OFFER</NAME>" + Scale("bad", "ok", "good")
                + "<FUNCTION><LOW>1220</LOW><HIGH>1221</HIGH></FUNCTION>"
                + Input("SPEED", "slow", "fast") + Input("COST", "high", "low") + "</ATTRIBUTE>");
            Assert.Equal(new string[]
            {
                "      SPEED          COST           OFFER",
                "1)    fast           low            |bad|",
                "------------------------------------------",
                "2)    slow           high           |ok|",
                "3)    fast           low            |ok|",
                "------------------------------------------",
                "4)    slow           low            |good|",
                "5)    fast           high           |good|",
                "------------------------------------------"
            }, lines);
        }

        [Fact]
        public void JRuleLeavesAValueThatNoRuleLeadsToEmpty()
        {
            // There is no HIGH, so each row is exact. No character is 1, so the maybe block is
            // only its separators.
            List<string> lines = RunModel("<ATTRIBUTE><NAME>BUY</NAME>" + Scale("no", "maybe", "yes")
                + "<FUNCTION><LOW>200222</LOW></FUNCTION>"
                + Input("SIZE", "small", "medium", "large") + Input("COLOUR", "red", "blue") + "</ATTRIBUTE>", "j");
            Assert.Equal(new string[]
            {
                "      SIZE           COLOUR         BUY",
                "1)    medium         red            |no|",
                "2)    small          blue           |no|",
                "-------------------------------------------",
                "-------------------------------------------",
                "3)    >=medium       blue           |yes|",
                "4)    large          red            |yes|",
                "5)    small          red            |yes|",
                "-------------------------------------------"
            }, lines);
        }

        [Fact]
        public void NoModelPrintsUsageAndFails()
        {
            StringWriter error = new StringWriter();
            TextWriter oldError = Console.Error;
            Console.SetError(error);
            try
            {
                // Main must return 1 before loading anything when no path is given.
                Assert.Equal(1, Program.Main(new string[0]));
            }
            finally
            {
                Console.SetError(oldError);
            }
            Assert.StartsWith("Usage:", error.ToString());
        }

        /// <summary>
        /// The SKILLS block is taken to the end of the output, so SKILLS must be the last aggregate
        /// printed.
        /// </summary>
        private static List<string> SkillsRules(params string[] args)
        {
            List<string> lines = Run(args);
            Assert.Equal("      EDUCATION      SKILLS         INTERVIEW      CANDIDATE", lines[0]);
            int skills = lines.IndexOf("      EXPERIENCE     TESTS          SKILLS");
            return lines.GetRange(skills + 1, lines.Count - skills - 1);
        }

        private static List<string> RunModel(string attribute, params string[] options)
        {
            // The attribute is wrapped in a root element because Program searches the root's
            // descendants. Options follow the path, matching Main's argument order.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<DEXi>" + attribute + "</DEXi>");
            List<string> args = new List<string>(options);
            args.Insert(0, path);
            List<string> lines = Run(args.ToArray());
            File.Delete(path);
            return lines;
        }

        private static string Input(string name, params string[] values)
        {
            // There is no FUNCTION element, so Program treats this as a leaf and prints no table
            // for it.
            return "<ATTRIBUTE><NAME>" + name + "</NAME>" + Scale(values) + "</ATTRIBUTE>";
        }

        private static string Scale(params string[] values)
        {
            return "<SCALE><SCALEVALUE><NAME>" + string.Join("</NAME></SCALEVALUE><SCALEVALUE><NAME>", values)
                + "</NAME></SCALEVALUE></SCALE>";
        }

        /// <summary>
        /// Output is restored in finally so a failing Main does not capture later output. Blank
        /// lines are dropped and trailing padding is trimmed.
        /// </summary>
        private static List<string> Run(params string[] args)
        {
            StringWriter output = new StringWriter();
            TextWriter oldOutput = Console.Out;
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, Program.Main(args));
            }
            finally
            {
                Console.SetOut(oldOutput);
            }
            List<string> lines = new List<string>();
            foreach (string line in output.ToString().Split(Environment.NewLine))
                if (line.Length > 0)
                    lines.Add(line.TrimEnd());
            return lines;
        }
    }
}
