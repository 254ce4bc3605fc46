/*
 * Chooses the view-engine syntax for a parser type and wraps it in a ParserFactory bound to the
 * given context.
 */
namespace Telnoren.CMS.SiteConverter.Parser
{
    public static class ParserPoll
    {
        /// <summary>
        /// The parsers of the engine, bound to the context.
        /// </summary>
        public static IParserFactory GetParser(ParserType type, ParserContext context)
        {
            switch (type)
            {
                case ParserType.WebForm:
                    return new ParserFactory(context, new WebFormSyntax());
                case ParserType.NVelocity:
                    return new ParserFactory(context, new NVelocitySyntax());
                // Any other type, Razor included, gets Razor syntax.
                default:
                    return new ParserFactory(context, new RazorSyntax());
            }
        }
    }
}
