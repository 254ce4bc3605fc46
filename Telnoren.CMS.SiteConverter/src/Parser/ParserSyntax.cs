/*
 * Builds code strings for three view engines: Ref, Member, Field, Call and Str compose
 * expressions, and Write, WriteIf, ForEach and EndForEach wrap them as template output. Parsers
 * compose the inner pieces first and wrap last, so an override that changes a prefix, as
 * NVelocity's $ does, must stay in step with Write.
 */
namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// How a view engine writes the code the parsers put into templates. Code is built from
    /// references (Ref), members, fields of a content item, calls and string literals.
    /// </summary>
    public abstract class ParserSyntax
    {
        public abstract ParserType Type { get; }

        /// <summary>
        /// First line of a layout or view template.
        /// </summary>
        public virtual string Header(bool layout)
        {
            // Razor and NVelocity templates get no header line.
            return string.Empty;
        }

        /// <summary>
        /// Escapes what the engine would take for code in the html of the page.
        /// </summary>
        public virtual string Escape(string html)
        {
            // Only Razor overrides this; the other engines take the html unchanged.
            return html;
        }

        public virtual string Ref(string name)
        {
            return name;
        }

        public string Member(string target, string name)
        {
            return target + "." + name;
        }

        public virtual string Field(string target, string column, string controlType = null)
        {
            // The column goes through Str, so Field("item", "Title") gives item["Title"] with any
            // quotes in the name escaped.
            return target + "[" + Str(column) + "]";
        }

        public virtual string Call(string method, params string[] args)
        {
            // Arguments come already formatted: Call("Html.SiteLabel", Str("k"), Str("t")) gives
            // Html.SiteLabel("k", "t").
            return method + "(" + string.Join(", ", args) + ")";
        }

        public virtual string Str(string text)
        {
            // Backslashes are escaped first, so the backslashes added for quotes and line breaks
            // are not doubled again.
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
        }

        public abstract string Write(string expression);

        public abstract string WriteIf(string condition, string text);

        public abstract string ForEach(string variable, string collection);

        public abstract string EndForEach();
    }

    public class RazorSyntax : ParserSyntax
    {
        public override ParserType Type { get { return ParserType.Razor; } }

        public override string Escape(string html)
        {
            // Doubling @ keeps page text such as an email address from being read as code;
            // Template escapes before Render puts the code in, so inserted code keeps its single
            // @.
            return html.Replace("@", "@@");
        }

        /// <summary>
        /// Rich text is written as it is, as the other engines write every field.
        /// </summary>
        public override string Field(string target, string column, string controlType = null)
        {
            var field = base.Field(target, column, controlType);
            // Tinymce and textarea fields go through Html.Raw so their html is not encoded; other
            // fields are written through Razor's encoding.
            return ParserSetting.ControlType_Tinymce.IgnoreCaseEquals(controlType) || ParserSetting.ControlType_Textarea.IgnoreCaseEquals(controlType)
                ? Call("Html.Raw", field) : field;
        }

        public override string Write(string expression)
        {
            return "@" + expression;
        }

        public override string WriteIf(string condition, string text)
        {
            return "@(" + condition + " ? " + Str(text) + " : \"\")";
        }

        public override string ForEach(string variable, string collection)
        {
            // The <text> wrapper makes Razor read the template html inside the loop body as
            // markup.
            return "@foreach (var " + variable + " in " + collection + ") {<text>";
        }

        public override string EndForEach()
        {
            return "</text>}";
        }
    }

    public class WebFormSyntax : ParserSyntax
    {
        public override ParserType Type { get { return ParserType.WebForm; } }

        public override string Header(bool layout)
        {
            // Layouts are declared as pages, views as user controls.
            return layout ? "<%@ Page Language=\"C#\" Inherits=\"System.Web.Mvc.ViewPage\" %>\r\n"
                : "<%@ Control Language=\"C#\" Inherits=\"System.Web.Mvc.ViewUserControl\" %>\r\n";
        }

        public override string Write(string expression)
        {
            return "<%= " + expression + " %>";
        }

        public override string WriteIf(string condition, string text)
        {
            return "<%= " + condition + " ? " + Str(text) + " : \"\" %>";
        }

        public override string ForEach(string variable, string collection)
        {
            return "<% foreach (var " + variable + " in " + collection + ") { %>";
        }

        public override string EndForEach()
        {
            return "<% } %>";
        }
    }

    public class NVelocitySyntax : ParserSyntax
    {
        public override ParserType Type { get { return ParserType.NVelocity; } }

        public override string Ref(string name)
        {
            return "$" + name;
        }

        /// <summary>
        /// No quoting: the column is read as a property, so Field("$item", "Title") gives
        /// $item.Title.
        /// </summary>
        public override string Field(string target, string column, string controlType = null)
        {
            return target + "." + column;
        }

        public override string Call(string method, params string[] args)
        {
            return "$" + base.Call(method, args);
        }

        /// <summary>
        /// Single quotes, so that NVelocity reads no references in the text.
        /// </summary>
        public override string Str(string text)
        {
            return "'" + text.Replace("'", "&#39;") + "'";
        }

        /// <summary>
        /// A quiet reference writes nothing for a null value.
        /// </summary>
        public override string Write(string expression)
        {
            // Every expression the parsers pass is built from Ref or Call and starts with $, which
            // Substring(1) drops: Write("$item.Title") gives $!item.Title.
            return "$!" + expression.Substring(1);
        }

        public override string WriteIf(string condition, string text)
        {
            // The text is written bare, not through Str, so "active" appears as is between #if and
            // #end.
            return "#if(" + condition + ")" + text + "#end";
        }

        public override string ForEach(string variable, string collection)
        {
            // The variable gets its $ here, while the collection is already a reference:
            // #foreach($item in $ViewBag.News).
            return "#foreach(" + Ref(variable) + " in " + collection + ")";
        }

        public override string EndForEach()
        {
            return "#end";
        }
    }
}
