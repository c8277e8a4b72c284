/*
 * Turns Markdown into a styled WPF FlowDocument by way of HTML: Markdig renders HTML, which is
 * wrapped in one root element, parsed as XML, and each top-level node converted recursively into
 * blocks and inlines. TransformToFlowObject gives a Block for paragraphs, headings and blockquotes
 * and an Inline for everything else, and each caller keeps only the kinds its container accepts.
 * TransformToFlowDocument sets the document-wide font, colour and sizing and turns a parse failure
 * into null.
 */
using Markdig;
using System;
using System.Xml;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;

namespace EmoTracker.UI.Converters.Markdown
{
    public class MarkdownProcessor
    {
        /// <summary>
        /// Blank input still goes through TransformToFlowDocument with an empty string, so it
        /// yields a document holding only the "Empty or invalid markup" placeholder rather than
        /// null; null comes back only when conversion itself throws.
        /// </summary>
        public static FlowDocument AsFlowDocument(string markdown)
        {
            if (!String.IsNullOrWhiteSpace(markdown))
            {
                string html = Markdig.Markdown.ToHtml(markdown);
                return TransformToFlowDocument(html);
            }
            else
            {
                return TransformToFlowDocument("");
            }
        }

        /// <summary>
        /// Unlike AsFlowDocument, blank input gives null here.
        /// </summary>
        public static string AsHtml(string markdown)
        {
            if (!String.IsNullOrWhiteSpace(markdown))
            {
                return Markdig.Markdown.ToHtml(markdown);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Whitespace, comments and every node type other than text and element give null, which
        /// each caller drops. Containers accept only Inline or Block children, so a Block produced
        /// in an inline context, such as a paragraph nested in a list item, is discarded.
        /// </summary>
        private static object TransformToFlowObject(XmlNode node)
        {
            switch (node.NodeType)
            {
                case XmlNodeType.Text:
                    // XmlDocument has already decoded entities, so the Run gets plain text such as
                    // & rather than &amp;.
                    return new Run(node.Value);
                case XmlNodeType.Element:
                    {
                        switch (node.Name)
                        {
                            case "p":
                                {
                                    Paragraph paragraph = new Paragraph();
                                    paragraph.Margin = new Thickness(0, 5, 0, 5);
                                    paragraph.Padding = new Thickness(0);

                                    foreach (XmlNode child in node.ChildNodes)
                                    {
                                        object childObject = TransformToFlowObject(child);
                                        if (childObject is Inline)
                                            paragraph.Inlines.Add(childObject as Inline);
                                    }
                                    return paragraph;
                                }
                            case "blockquote":
                                {
                                    // Quoted content is framed by a thin, mostly opaque white
                                    // border over a faint white fill, and centred.
                                    Section section = new Section();
                                    section.Padding = new Thickness(7, 5, 7, 5);
                                    section.Margin = new Thickness(10);
                                    section.BorderThickness = new Thickness(1);
                                    section.BorderBrush = new SolidColorBrush(Color.FromArgb(200, 255, 255, 255));
                                    section.Background = new SolidColorBrush(Color.FromArgb(20, 255, 255, 255));
                                    section.TextAlignment = TextAlignment.Center;

                                    foreach (XmlNode child in node.ChildNodes)
                                    {
                                        var childObject = TransformToFlowObject(child);

                                        // Block children, typically the <p> elements Markdig emits
                                        // inside a quote, go in directly; a bare inline child is
                                        // wrapped in its own paragraph with the same margins as
                                        // the <p> case.
                                        if (childObject is Block)
                                        {
                                            section.Blocks.Add(childObject as Block);
                                        }
                                        else if (childObject is Inline)
                                        {
                                            var paragraph = new Paragraph(childObject as Inline);
                                            paragraph.Margin = new Thickness(0, 5, 0, 5);
                                            paragraph.Padding = new Thickness(0);
                                            section.Blocks.Add(paragraph);
                                        }
                                    }
                                    // A quote with no convertible children falls through the
                                    // breaks below to null, so no empty bordered box is added.
                                    if (section.Blocks.Count > 0)
                                        return section;
                                }
                                break;
                            // Only h1 to h3 get their own font size and bold weight; h4 keeps just
                            // the heading margins and the document's 10-point size, and h5 and h6
                            // reach the default case as plain spans.
                            case "h1":
                            case "h2":
                            case "h3":
                            case "h4":
                                {
                                    Paragraph paragraph = new Paragraph();
                                    paragraph.Margin = new Thickness(0, 7, 0, 7);
                                    paragraph.Padding = new Thickness(0);

                                    Span contentContainer = null;
                                    switch (node.Name)
                                    {
                                        case "h1":
                                            paragraph.FontSize = 14;
                                            paragraph.FontWeight = FontWeights.Bold;
                                            break;
                                        case "h2":
                                            paragraph.FontSize = 12;
                                            paragraph.FontWeight = FontWeights.Bold;
                                            break;
                                        case "h3":
                                            paragraph.FontSize = 11;
                                            paragraph.FontWeight = FontWeights.Bold;
                                            // The Underline is added to the paragraph before the
                                            // loop, so every inline child of an h3 lands inside
                                            // it; for other levels contentContainer stays null and
                                            // children go straight into the paragraph.
                                            contentContainer = new Underline();
                                            break;
                                    }
                                    if (contentContainer != null)
                                        paragraph.Inlines.Add(contentContainer);

                                    foreach (XmlNode child in node.ChildNodes)
                                    {
                                        var childObject = TransformToFlowObject(child);

                                        if (childObject is Inline)
                                        {
                                            if (contentContainer != null)
                                                contentContainer.Inlines.Add(childObject as Inline);
                                            else
                                                paragraph.Inlines.Add(childObject as Inline);
                                        }
                                    }

                                    return paragraph;
                                }
                            // Nesting is preserved, so <strong><em>x</em></strong> becomes
                            // Bold(Italic(Run "x")).
                            case "strong":
                                {
                                    Bold bold = new Bold();
                                    foreach (XmlNode child in node.ChildNodes)
                                    {
                                        var childObject = TransformToFlowObject(child);
                                        if (childObject is Inline)
                                        {
                                            bold.Inlines.Add(childObject as Inline);
                                        }
                                    }
                                    return bold;
                                }
                            case "em":
                                {
                                    Italic italic = new Italic();
                                    foreach (XmlNode child in node.ChildNodes)
                                    {
                                        var childObject = TransformToFlowObject(child);
                                        if (childObject is Inline)
                                        {
                                            italic.Inlines.Add(childObject as Inline);
                                        }
                                    }
                                    return italic;
                                }
                            case "a":
                                {
                                    Hyperlink hyperlink = new Hyperlink();
                                    // An anchor without an href, or whose href is not an absolute
                                    // URI such as a relative path, throws here; the per-node catch
                                    // in TransformToFlowDocument then drops the whole top-level
                                    // block containing the link.
                                    hyperlink.NavigateUri = new Uri(node.Attributes["href"].Value);
                                    foreach (XmlNode child in node.ChildNodes)
                                    {
                                        var childObject = TransformToFlowObject(child);
                                        if (childObject is Inline)
                                        {
                                            hyperlink.Inlines.Add(childObject as Inline);
                                        }
                                    }
                                    return hyperlink;
                                }

                            // Any other element, such as ul, li, code or pre, becomes an unstyled
                            // Span of its inline children; for example <ul><li>a</li></ul> becomes
                            // Span(Span(Run "a")), which the caller wraps in a paragraph at top
                            // level.
                            default:
                                {
                                    Span container = new Span();
                                    foreach (XmlNode child in node.ChildNodes)
                                    {
                                        var childObject = TransformToFlowObject(child);
                                        if (childObject is Inline)
                                        {
                                            container.Inlines.Add(childObject as Inline);
                                        }
                                    }
                                    return container;
                                }
                        }
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the markup is not well-formed XML, when there is no main window to
        /// take the font from, or on any other failure outside the per-node loop.
        /// </summary>
        private static FlowDocument TransformToFlowDocument(string html)
        {
            try
            {
                // Markdig emits sibling elements and XML allows only one root, so the fragment is
                // wrapped; empty input gives <DocWrapper></DocWrapper>, which parses with no
                // children.
                html = string.Format("<DocWrapper>{0}</DocWrapper>", html);
                XmlDocument document = new XmlDocument();
                document.LoadXml(html);

                FlowDocument flowDocument = new FlowDocument();

                flowDocument.FontFamily = Application.Current.MainWindow.FontFamily;

                flowDocument.FontSize = 10;
                flowDocument.Foreground = new SolidColorBrush(Colors.WhiteSmoke);
                flowDocument.IsOptimalParagraphEnabled = true;

                // NaN page and column sizes let the document size to its hosting viewer, never
                // below the 100 by 50 minimum.
                flowDocument.PageWidth = double.NaN;
                flowDocument.PageHeight = double.NaN;
                flowDocument.MinPageWidth = 100;
                flowDocument.MinPageHeight = 50;

                flowDocument.IsColumnWidthFlexible = true;
                flowDocument.ColumnWidth = double.NaN;
                
                flowDocument.PagePadding = new Thickness(0);

                // FirstChild is the DocWrapper element, since the string starts with it and has no
                // XML declaration.
                foreach (XmlNode node in document.FirstChild.ChildNodes)
                {
                    // Catching per node means one failing element drops only its own top-level
                    // block and conversion continues with the next.
                    try
                    {
                        var flowObject = TransformToFlowObject(node);
                        if (flowObject != null)
                        {
                            Block flowBlock = flowObject as Block;
                            // FlowDocument.Blocks accepts only blocks, so a top-level inline, such
                            // as the Span made for a list, is wrapped in a paragraph with the same
                            // margins as <p>.
                            if (flowBlock == null)
                            {
                                var paragraph = new Paragraph();
                                paragraph.Margin = new Thickness(0, 5, 0, 5);
                                paragraph.Padding = new Thickness(0);
                                if (flowObject is Inline)
                                {
                                    paragraph.Inlines.Add(flowObject as Inline);
                                    flowBlock = paragraph;
                                }
                            }
                            if (flowBlock != null)
                                flowDocument.Blocks.Add(flowBlock);
                        }
                    }
                    catch { }
                }
                // Reached when the input was blank, or every top-level node gave null or threw, so
                // the viewer shows a placeholder instead of nothing.
                if (flowDocument.Blocks.Count == 0)
                {
                    Paragraph paragraph = new Paragraph();
                    paragraph.Inlines.Add(new Italic(new Run("Empty or invalid markup")));
                    flowDocument.Blocks.Add(paragraph);
                }
                return flowDocument;
            }
            catch { }

            return null;
        }
    }
}
