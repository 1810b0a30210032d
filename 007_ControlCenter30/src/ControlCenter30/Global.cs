/*
 * Exposes one shared SupportBit instance that startup fills from firmware flags.
 */
namespace ControlCenter30
{
    public class Global
    {
        public Global()
        {
        }
        public static SupportBit SupportBIT = new SupportBit();
    }
}
