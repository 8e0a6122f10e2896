// Stand-in for AvalonEdit (ICSharpCode.AvalonEdit, not served): the highlighting loader reads an
// .xshd definition's name and file extensions; colouring itself is plain.
using System;
using System.Collections.Generic;
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private readonly Dictionary<string, IHighlightingDefinition> definitions = new Dictionary<string, IHighlightingDefinition>();

        /// <summary>
        /// Instance starts empty in this stub, unlike AvalonEdit, whose manager comes with built-in
        /// definitions such as C# and XML.
        /// </summary>
        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public IHighlightingDefinition GetDefinition(string name)
        {
            IHighlightingDefinition d;
            return name != null && definitions.TryGetValue(name, out d) ? d : null;
        }

        internal void Register(IHighlightingDefinition definition)
        {
            if (!string.IsNullOrEmpty(definition.Name)) definitions[definition.Name] = definition;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public class XshdSyntaxDefinition
    {
        public string Name { get; set; }
        public IList<string> Extensions { get; } = new List<string>();
    }

    public static class HighlightingLoader
    {
        /// <summary>Reads the root SyntaxDefinition element; throws on a reader that holds no definition.</summary>
        public static XshdSyntaxDefinition LoadXshd(XmlReader reader)
        {
            reader.MoveToContent();
            if (reader.LocalName != "SyntaxDefinition")
                throw new XmlException("Expected a SyntaxDefinition element, found " + reader.LocalName + ".");
            var def = new XshdSyntaxDefinition { Name = reader.GetAttribute("name") };
            var ext = reader.GetAttribute("extensions");
            if (ext != null)
                foreach (var e in ext.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) def.Extensions.Add(e.Trim());
            while (reader.Read()) { }
            return def;
        }

        public static IHighlightingDefinition Load(XshdSyntaxDefinition syntaxDefinition, IHighlightingDefinitionReferenceResolver resolver)
        {
            if (syntaxDefinition == null) throw new ArgumentNullException(nameof(syntaxDefinition));
            // Registers the definition by name when the resolver is a HighlightingManager;
            // AvalonEdit only resolves imports through it.
            var def = new Definition(syntaxDefinition.Name);
            (resolver as HighlightingManager)?.Register(def);
            return def;
        }

        private sealed class Definition : IHighlightingDefinition
        {
            public Definition(string name) { Name = name; }
            public string Name { get; }
        }
    }
}
