/*
 * Turns key=value command-line arguments into a case-sensitive dictionary and ignores any argument
 * without '='.
 */
using System.Collections.Generic;
using System.Linq;

namespace SilentExecutor
{
    internal class ArgumentsProcessor : Dictionary<string, string>
    {
        private readonly char[] seperators = { '=' };

        public ArgumentsProcessor(string[] args)
        {
            foreach (var arg in args)
            {
                // Splits at the first '=' only, so "Arguments=a=b" keeps the value "a=b".
                var pair = arg.Split(seperators, 2);
                if (pair.Count() == 2)
                {
                    // A repeated key makes Add throw, and Program catches it.
                    this.Add(pair[0], pair[1]);
                }
            }
        }
    }
}
