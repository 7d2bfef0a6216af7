/*
 * Holds a rule's text and kind, both set once by the constructor.
 */
namespace DEXi
{
    public class ComplexRule
    {
        private string text;
        private string kind;

        public ComplexRule(string text, string kind)
        {
            this.text = text;
            this.kind = kind;
        }
    }
}
