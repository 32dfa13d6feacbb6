// Stand-in for Nustache's Render class (Nustache is not served), written from the callers: the
// mustache template is rendered by the served Stubble.Core package.
using Stubble.Core;
using Stubble.Core.Builders;

namespace Nustache.Core
{
    public static class Render
    {
        static readonly StubbleVisitorRenderer renderer = new StubbleBuilder().Build();

        /// <summary>
        /// Renders the template with the data: {{name}} is the HTML-escaped value, {{{name}}} the
        /// raw value, {{#name}}...{{/name}} a section over a list or a present value.
        /// </summary>
        public static string StringToString(string template, object data)
        {
            return renderer.Render(template, data);
        }
    }
}
